/*
 * Shows a content type name next to a count in two labels defined in XAML, and sizes both labels
 * from a shared font-size resource. The Type and Count setters store the bindable value and copy
 * it into the matching label.
 */
namespace MarketingMobileApp.Controls
{
	using System.Linq;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContentTypeListItemControl : ContentView
	{
		/// <summary>
		/// Finds the first merged dictionary whose source path contains FontSizes.xaml, once for
		/// the whole class; FirstOrDefault gives null if none matches.
		/// </summary>
		private static readonly ResourceDictionary Font = Application.Current.Resources.MergedDictionaries.Where(md => md.Source.OriginalString.Contains("Resources/FontSizes.xaml")).FirstOrDefault();
		public static BindableProperty TypeProperty = BindableProperty.Create("Type", typeof(string), typeof(ContentTypeListItemControl));
		public static BindableProperty CountProperty = BindableProperty.Create("Count", typeof(string), typeof(ContentTypeListItemControl));

		public Label TypeLabel;
		public Label CountLabel;

		/// <summary>
		/// Converts implicitly to a double for the current device idiom when assigned to the
		/// labels.
		/// </summary>
		private readonly OnIdiom<double> ContentFontSize = (OnIdiom<double>)Font["ContentFontSize"];

		public ContentTypeListItemControl()
		{
			this.InitializeComponent();

			TypeLabel = TypeLabelXaml;
			CountLabel = CountLabelXaml;

			CountLabelXaml.FontSize = ContentFontSize;
			TypeLabelXaml.FontSize = ContentFontSize;
		}

		public string Type
		{
			get => (string)GetValue(TypeProperty);
			set
			{
				SetValue(TypeProperty, value);
				// Only this setter updates the label; a binding calls SetValue directly and leaves
				// the label text unchanged.
				TypeLabelXaml.Text = value;
			}
		}

		public string Count
		{
			get => (string)GetValue(CountProperty);
			set
			{
				SetValue(CountProperty, value);
				CountLabelXaml.Text = value;
			}
		}
	}
}
