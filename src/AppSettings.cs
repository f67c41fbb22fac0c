namespace Obsalin
{
    /// <summary>The options of the plug-in (Session.Cfg); a new one holds the defaults.</summary>
    public class AppSettings
    {
        /// <summary>The phone formats the options offer; the first is the default.</summary>
        public static readonly string[] PhoneFormats =
        {
            "%PHONE_INITIAL%%PHONE%",
            "%PHONE_INITIAL% %PHONE%",
            "%PHONE_INITIAL%-%PHONE%",
            "+506 %PHONE_INITIAL%%PHONE%",
        };

        public string PhoneFormat { get; set; } = PhoneFormats[0];
        public string FilterPhoneInitial { get; set; } = "";
        public bool IsSaveOnlyHasPhone { get; set; }
        public string FilterUrls { get; set; } = "";
        public int IntervalListMin { get; set; } = 1;
        public int IntervalListMax { get; set; } = 2;
        public int IntervalNextPageMin { get; set; } = 6;
        public int IntervalNextPageMax { get; set; } = 8;
        public int IntervalDetailMin { get; set; } = 17;
        public int IntervalDetailMax { get; set; } = 21;
    }
}
