/*
 * Display model for one favorite item that derives its icon from its content type. Setting
 * ContentType looks up the lowercased value in a fixed map of singular and plural type names, and
 * falls back to the brochure icon only when no icon has been set yet.
 */
using MarketingMobileApp.Models;
using System.Collections.Generic;

namespace MarketingMobileApp.ViewModels
{
    public class SelectableFavoriteViewModel : BaseViewModel
    {
        private string name;
        private string iconName;
        private string contentType;

        /// <summary>
        /// Keys are lowercase because lookups lower the incoming value; "default" is the fallback
        /// key.
        /// </summary>
        private static Dictionary<string, string> ContentTypeIconMap = new Dictionary<string, string>
        {
            { "brochures + flyers", "brochure" },
            { "brochures", "brochure" },
            { "brochure", "brochure" },
            { "ratings", "rating" },
            { "rating", "rating" },
            { "testimonials", "customer_profile" },
            { "testimonial", "customer_profile" },
            { "customer profiles", "customer_profile" },
            { "customer profile", "customer_profile" },
            { "videos", "video" },
            { "video", "video" },
            { "default", "brochure" }
        };
        
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string IconName
        {
            get
            {
                return iconName;
            }

            set
            {
                if (iconName != value)
                {
                    iconName = value;
                    OnPropertyChanged("IconName");
                }
            }
        }
        public string ContentType
        {
            get { return contentType; }
            set
            {
                // "Videos" sets the icon to "video". For an unknown type such as "podcast", an
                // icon already set stays and an empty one becomes "brochure". Null skips the
                // lookup but still gets the fallback.
                if (value != null && ContentTypeIconMap.ContainsKey(value.ToLower()))
                {
                    this.IconName = ContentTypeIconMap[value.ToLower()];
                }
                if (string.IsNullOrEmpty(IconName))
                {
                    this.IconName = ContentTypeIconMap["default"];
                }
                contentType = value;
                // Raised on every set, even when the value is unchanged, unlike Name and IconName.
                OnPropertyChanged("ContentType");
            }
        }
        public int FavoriteId { get; set; }
    }
}
