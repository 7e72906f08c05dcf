/*
 * Builds an ordered list of code and file-name pairs. CodeEntry is an immutable pair of strings,
 * and CodeTable is a List of them with one Add method per data set. Most methods append two
 * entries: the UnGen file under its UnGen code, then the Asc file under its Asc code. The last
 * three methods add one entry each. Nothing checks for duplicates, so calling a method twice
 * leaves two entries with the same code.
 */
namespace Baseline
{
    /// <summary>
    /// Value type whose two strings can only be set through the constructor; default(CodeEntry)
    /// holds null for both.
    /// </summary>
    public struct CodeEntry
    {
        private readonly string _code;
        private readonly string _value;

        public CodeEntry(string code, string value)
        {
            _code = code;
            _value = value;
        }

        public string Code
        {
            get { return _code; }
        }

        public string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// As a List, it keeps entries in insertion order, and the inherited members can also read,
    /// insert or remove entries directly.
    /// </summary>
    internal class CodeTable : System.Collections.Generic.List<CodeEntry>
    {
        #region Codes

        /// <summary>
        /// Codes are held as strings, not integers. The numbering does not simply run
        /// UnGen-then-Asc per set: kilometre lines use 83 and 84 while kilometre points use 81 and
        /// 82.
        /// </summary>
        public const string SectiesUnGenCode = "41";
        public const string SectiesAscCode = "42";
        public const string MeetpuntenUnGenCode = "51";
        public const string MeetpuntenAscCode = "52";
        public const string UitvoerlocatiesUnGenCode = "61";
        public const string UitvoerlocatiesAscCode = "62";
        public const string BronnenputtenUnGenCode = "71";
        public const string BronnenputtenAscCode = "72";
        public const string RivierKilometerLijnenUnGenCode = "83";
        public const string RivierKilometerLijnenAscCode = "84";
        public const string RivierKilometerPuntenUnGenCode = "81";
        public const string RivierKilometerPuntenAscCode = "82";
        public const string KunstwerkenUnGenCode = "91";
        public const string KunstwerkenAscCode = "92";
        public const string OverlatenRoutesUnGenCode = "101";
        public const string OverlatenRoutesAscCode = "103";
        public const string OverlatenEventsUnGenCode = "102";
        public const string OverlatenEventsAscCode = "104";
        public const string RivierAssenUnGenCode = "105";

        public const string HoogwatervrijUnGenCode = "151";
        public const string BodemhoogteAscCode = "131";

        #endregion Codes

        #region Methods

        /// <summary>
        /// Adds the UnGen entry before the Asc entry and stores both file names as given, with no
        /// null or existence check.
        /// </summary>
        public void AddSecties(string unGenFileFullName,
                               string ascFileFullName)
        {
            Add(new CodeEntry(SectiesUnGenCode, unGenFileFullName));
            Add(new CodeEntry(SectiesAscCode, ascFileFullName));
        }

        public void AddMeetpunten(string unGenFileFullName,
                                  string ascFileFullName)
        {
            Add(new CodeEntry(MeetpuntenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(MeetpuntenAscCode, ascFileFullName));
        }

        public void AddUitvoerlocaties(string unGenFileFullName,
                                       string ascFileFullName)
        {
            Add(new CodeEntry(UitvoerlocatiesUnGenCode, unGenFileFullName));
            Add(new CodeEntry(UitvoerlocatiesAscCode, ascFileFullName));
        }

        public void AddBronnenPutten(string unGenFileFullName,
                                     string ascFileFullName)
        {
            Add(new CodeEntry(BronnenputtenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(BronnenputtenAscCode, ascFileFullName));
        }

        public void AddRivierKilometerLijnen(string unGenFileFullName,
                                             string ascFileFullName)
        {
            Add(new CodeEntry(RivierKilometerLijnenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(RivierKilometerLijnenAscCode, ascFileFullName));
        }

        public void AddRivierKilometerPunten(string unGenFileFullName,
                                             string ascFileFullName)
        {
            Add(new CodeEntry(RivierKilometerPuntenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(RivierKilometerPuntenAscCode, ascFileFullName));
        }

        public void AddKunstwerken(string unGenFileFullName,
                                   string ascFileFullName)
        {
            Add(new CodeEntry(KunstwerkenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(KunstwerkenAscCode, ascFileFullName));
        }

        /// <summary>
        /// Routes and events interleave: routes use 101 and 103, events 102 and 104.
        /// </summary>
        public void AddOverlatenRoutes(string unGenFileFullName,
                                       string ascFileFullName)
        {
            Add(new CodeEntry(OverlatenRoutesUnGenCode, unGenFileFullName));
            Add(new CodeEntry(OverlatenRoutesAscCode, ascFileFullName));
        }

        public void AddOverlatenEvents(string unGenFileFullName,
                                       string ascFileFullName)
        {
            Add(new CodeEntry(OverlatenEventsUnGenCode, unGenFileFullName));
            Add(new CodeEntry(OverlatenEventsAscCode, ascFileFullName));
        }

        /// <summary>
        /// RivierAssen, Hoogwatervrij and Bodemhoogte take one file and add one entry. Bodemhoogte
        /// is the only set stored under an Asc code with no UnGen partner.
        /// </summary>
        public void AddRivierAssen(string unGenFileFullName)
        {
            Add(new CodeEntry(RivierAssenUnGenCode, unGenFileFullName));
        }

        public void AddHoogwatervrij(string unGenFileFullName)
        {
            Add(new CodeEntry(HoogwatervrijUnGenCode, unGenFileFullName));
        }

        public void AddBodemhoogte(string ascFileFullName)
        {
            Add(new CodeEntry(BodemhoogteAscCode, ascFileFullName));
        }

        #endregion Methods
    }
}
