/*
 * Copies Vocation.OrderedVocations into a list once and raises no change notifications.
 */
using System.Collections.Generic;
using System.Linq;

namespace MarketingMobileApp.ViewModels
{
    public class HomePageViewModel
    {
        public List<Vocation> Vocations { get; set; }
        public HomePageViewModel()
        {
            Vocations = Vocation.OrderedVocations.ToList();
        }
    }
}
