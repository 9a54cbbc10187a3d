/*
 * Classifies a vehicle model into one of five shared family instances by the digits in its display
 * name. Names starting with "B" go through a fixed table of bus model numbers. All others use the
 * leading digit of that number, so 1 to 4 pick the matching family and anything else is
 * Unassigned. The constructor is private and only these five instances exist, so callers can
 * compare results by reference.
 */
using System;
using MarketingMobileApp.Models;

namespace MarketingMobileApp.Enums
{
    public class RatingsModelFamily
    {
        public static RatingsModelFamily Family1K { get; private set; } = new RatingsModelFamily(1);
        public static RatingsModelFamily Family2K { get; private set; } = new RatingsModelFamily(2);
        public static RatingsModelFamily Family3K { get; private set; } = new RatingsModelFamily(3);
        public static RatingsModelFamily Family4K { get; private set; } = new RatingsModelFamily(4);
        public static RatingsModelFamily Unassigned { get; private set; } = new RatingsModelFamily(-1);

        int id;

        private RatingsModelFamily(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// Bus numbers are matched exactly, so B300 gives Family3K while B310 gives Unassigned.
        /// </summary>
        private static RatingsModelFamily GetSeriesForBusModel(int modelId)
        {
            switch (modelId)
            {
                case 210:
                case 220:
                    return Family2K;
                case 295:
                case 300:
                case 400:
                case 3400:
                    return Family3K;
                case 500:
                    return Family4K;
                default:
                    return Unassigned;
            }
        }

        public static RatingsModelFamily FamilyForModel(VehicleModel model)
        {
            // A model whose display name equals the default rating value is rejected like a null
            // one, with ArgumentNullException.
            if (model == null || model.DisplayName == null || model.DisplayName == Strings.DefaultRatingValue)
            {
                throw new ArgumentNullException("model");
            }

            // Keeps every digit wherever it appears, so "T2-10" yields 210.
            var displayNameBuilder = new System.Text.StringBuilder();
            foreach (var character in model.DisplayName)
            {
                if (char.IsDigit(character))
                {
                    displayNameBuilder.Append(character);
                }
            }

            int numericalModelId;
            // Parsing fails when the name has no digits or more than fit in an int, giving
            // Unassigned.
            if (!int.TryParse(displayNameBuilder.ToString(), out numericalModelId))
            {
                return Unassigned;
            }

            if (model.DisplayName.StartsWith("B"))
            {
                return GetSeriesForBusModel(numericalModelId);
            }

            // Divides down to the first digit: 3400 becomes 3 and maps to Family3K, while an id of
            // 0 stays 0 and is Unassigned.
            int leadingNumber = numericalModelId;
            while (leadingNumber >= 10)
            {
                leadingNumber /= 10;
            }

            switch (leadingNumber)
            {
                case 1:
                    return Family1K;
                case 2:
                    return Family2K;
                case 3:
                    return Family3K;
                case 4:
                    return Family4K;
                default:
                    return Unassigned;
            }
        }
    }
}
