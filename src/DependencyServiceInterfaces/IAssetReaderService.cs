using System.IO;
using System.Threading.Tasks;

namespace MarketingMobileApp.DependencyServiceInterfaces
{
    /// <summary>
    /// Reads the assets that ship with the app; each platform registers its own.
    /// </summary>
    public interface IAssetReaderService
    {
        Task<Stream> OpenAssetForReadAsync(string assetName);
    }

    public interface IToast
    {
        void ShortToast(string message);
    }
}
