/*
 * Keeps the app's persistent key-value state through CrossSettings.Current. Every public static
 * property reads with GetValueOrDefault under a fixed string key and writes with AddOrUpdateValue,
 * so each read goes to the platform store and the class caches nothing. Defaults apply only while
 * a key has never been written: false for the bools, zero for the ints, an empty string for the
 * strings, and the current UTC time for ActiveExpireTime. No call order is needed; a value that
 * has been set is returned by every later read of that property.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System; 

namespace Belvotix.Mobile.Helpers
{
  /// <summary>
  /// This is the Settings static class that can be used in your Core solution or in any
  /// of your client applications. All settings are laid out the same exact way with getters
  /// and setters. 
  /// </summary>
  public static class Settings
    {
        /// <summary>
        /// Fetched on each access rather than stored in a field, so every property uses whatever
        /// ISettings CrossSettings.Current returns at that moment.
        /// </summary>
        static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// These two keys are not readonly, unlike the keys below. Assigning a new string makes
        /// OrderPage or OrderPosition read and write a different stored entry, and values saved
        /// under the old key stay where they are.
        /// </summary>
        static string OrderPageKey = "OrderPage";
        static string OrderPositionKey = "OrderPosition";
        private static readonly string LoginationKey = "Logination";
        private static readonly bool LoginationDefault = false;

        private static readonly string ActivationKey = "Activation";
        private static readonly bool ActivationDefault = false;

        private static readonly string ActiveExpireTimeKey = "ActiveExpireTime";

        private static readonly string CityIdKey = "CityId";
        /// <summary>
        /// The key string ends with a space, so the stored entry is named "ProvinceId " and not
        /// "ProvinceId". Changing the string would make values saved earlier unreachable, because
        /// the getter would then fall back to the empty default.
        /// </summary>
        private static readonly string ProvinceIdKey = "ProvinceId ";
        private static readonly string MemberIdKey = "MemberId";
        private static readonly string FirstNameKey = "FirstName";
        private static readonly string LastNameKey = "LastName";
        private static readonly string MemberPhotoKey = "MemberPhoto";

        private static readonly string NumItemsKey = "NumItems";
        private static readonly int NumItemsDefault = 0;

        private static readonly string PriceItemsKey = "PriceItems";
        private static readonly int PriceItemsDefault = 0;

        private static readonly string SrcAddIdKey = "SrcAddId";
        private static readonly int SrcAddIdDefault = 0;

        private static readonly string SrcAddressKey = "SrcAddress";
        private static readonly string SrcDateKey = "SrcDate";
        private static readonly string SrcTimeKey = "SrcTime";
        private static readonly string DstAddIdKey = "DstAddId";
        private static readonly int DstAddIdDefault = 0;

        private static readonly string DstAddressKey = "DstAddress";
        private static readonly string DstDateKey = "DstDate";
        private static readonly string DstTimeKey = "DstTime";
        private static readonly string DidKey = "Did";
        private static readonly int DidDefault = 0;
        private static readonly string checkBgKey = "checkBg";
        private static readonly int checkBgDefault = 0;

        private static readonly string CreditKey = "Credit";
        private static readonly string MobileKey = "Mobile";
        #endregion

        #region Setting Properties
        /// <summary>
        /// Reads false until first written, because LoginationDefault is false. The setter writes
        /// through to the store at once.
        /// </summary>
        public static bool Logination
        {
            get
            {
                return AppSettings.GetValueOrDefault(LoginationKey, LoginationDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LoginationKey, value);
            }
        }

        /// <summary>
        /// Follows the same pattern as Logination: false until it is set.
        /// </summary>
        public static bool Activation
        {
            get
            {
                return AppSettings.GetValueOrDefault(ActivationKey, ActivationDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ActivationKey, value);
            }
        }

        /// <summary>
        /// The default DateTime.UtcNow is evaluated on every read. While the key is unset, each
        /// read returns the current moment, e.g. a read at 10:00:00 gives 10:00:00. A comparison
        /// against a later UtcNow therefore never finds an unset expiry in the future.
        /// </summary>
        public static DateTime ActiveExpireTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(ActiveExpireTimeKey, DateTime.UtcNow);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ActiveExpireTimeKey, value);
            }
        }
        /// <summary>
        /// Kept as text with an empty default. Callers that turn it into a number must handle the
        /// empty case, which has no numeric form.
        /// </summary>
        public static string CityId
        {
            get
            {
                return AppSettings.GetValueOrDefault(CityIdKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CityIdKey, value);
            }
        }
        public static string ProvinceId
        {
            get
            {
                return AppSettings.GetValueOrDefault(ProvinceIdKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ProvinceIdKey, value);
            }
        }
        /// <summary>
        /// Stored as a string, while the request models carry MemId as a long. It needs parsing
        /// before use, and an unset value gives an empty string with no numeric form.
        /// </summary>
        public static string MemberId
        {
            get
            {
                return AppSettings.GetValueOrDefault(MemberIdKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(MemberIdKey, value);
            }
        }
        public static string FirstName
        {
            get
            {
                return AppSettings.GetValueOrDefault(FirstNameKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(FirstNameKey, value);
            }
        }
        public static string LastName
        {
            get
            {
                return AppSettings.GetValueOrDefault(LastNameKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LastNameKey, value);
            }
        }
        public static string MemberPhoto
        {
            get
            {
                return AppSettings.GetValueOrDefault(MemberPhotoKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(MemberPhotoKey, value);
            }
        }
        /// <summary>
        /// Zero until written. The store keeps whatever int is set, including negatives.
        /// </summary>
        public static int NumItems
        {
            get
            {
                return AppSettings.GetValueOrDefault(NumItemsKey, NumItemsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(NumItemsKey, value);
            }
        }
        /// <summary>
        /// Held as an int, so an amount with a fractional part cannot be kept here.
        /// </summary>
        public static int PriceItems
        {
            get
            {
                return AppSettings.GetValueOrDefault(PriceItemsKey, PriceItemsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PriceItemsKey, value);
            }
        }
        /// <summary>
        /// Zero until written. It has the same int type as SrcAddId in PayCachModel and
        /// PayCreditModel, so it can be copied across without conversion.
        /// </summary>
        public static int SrcAddId
        {
            get
            {
                return AppSettings.GetValueOrDefault(SrcAddIdKey, SrcAddIdDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SrcAddIdKey, value);
            }
        }
        public static string SrcAddress
        {
            get
            {
                return AppSettings.GetValueOrDefault(SrcAddressKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SrcAddressKey, value);
            }
        }
        /// <summary>
        /// Free text with an empty default; no date format is checked here.
        /// </summary>
        public static string SrcDate
        {
            get
            {
                return AppSettings.GetValueOrDefault(SrcDateKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SrcDateKey, value);
            }
        }
        public static string SrcTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(SrcTimeKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SrcTimeKey, value);
            }
        }
        /// <summary>
        /// Zero until written, and an int like DstAddId in the payment request models.
        /// </summary>
        public static int DstAddId
        {
            get
            {
                return AppSettings.GetValueOrDefault(DstAddIdKey, DstAddIdDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DstAddIdKey, value);
            }
        }
        public static string DstAddress
        {
            get
            {
                return AppSettings.GetValueOrDefault(DstAddressKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DstAddressKey, value);
            }
        }
        public static string DstDate
        {
            get
            {
                return AppSettings.GetValueOrDefault(DstDateKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DstDateKey, value);
            }
        }
        public static string DstTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(DstTimeKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DstTimeKey, value);
            }
        }
        /// <summary>
        /// Zero until written. The payment request models' Did and SubmitDiscountModel's DId are
        /// also ints, so values move between them without parsing.
        /// </summary>
        public static int Did
        {
            get
            {
                return AppSettings.GetValueOrDefault(DidKey, DidDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DidKey, value);
            }
        }
        /// <summary>
        /// An int flag, zero until it is written.
        /// </summary>
        public static int checkBg
        {
            get
            {
                return AppSettings.GetValueOrDefault(checkBgKey, checkBgDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(checkBgKey, value);
            }
        }
        /// <summary>
        /// Text with an empty default, the same type as CreditModel.Credit.
        /// </summary>
        public static string Credit
        {
            get
            {
                return AppSettings.GetValueOrDefault(CreditKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(CreditKey, value);
            }
        }
        public static string Mobile
        {
            get
            {
                return AppSettings.GetValueOrDefault(MobileKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(MobileKey, value);
            }
        }
        /// <summary>
        /// The default here is the literal 0 and not a named constant like the other int settings.
        /// </summary>
        public static int OrderPage
        {
            get
            {
                return AppSettings.GetValueOrDefault(OrderPageKey, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(OrderPageKey, value);
            }
        }
        public static string OrderPosition
        {
            get
            {
                return AppSettings.GetValueOrDefault(OrderPositionKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(OrderPositionKey, value);
            }
        }

        /// <summary>
        /// Declared beside its property rather than with the other keys. Like OrderPageKey it is
        /// not readonly, so reassigning it redirects the property to a different stored entry.
        /// </summary>
        static string typePageAddAddressKey = "typePageAddAddress";
        public static string typePageAddAddress
        {
            get 
            {
                return AppSettings.GetValueOrDefault(typePageAddAddressKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(typePageAddAddressKey, value);
            }
        }




        #endregion

    }
}
