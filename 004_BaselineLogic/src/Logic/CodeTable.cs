/*
 * Builds an ordered list of code-to-file-name pairs, where each code is a fixed numeric string
 * naming one file family in either its UnGen or Asc form. Most families have one Add method that
 * appends two entries, the UnGen entry and then the Asc entry. Three families have only one form,
 * so their methods append a single entry. Entries stay in the order the methods are called, and
 * file names are stored exactly as passed.
 */
using System.Collections.Generic;

namespace Baseline.Logic.Logic
{
    /// <summary>
    /// Immutable pair: both fields are set only in the constructor, so default(CodeEntry) carries
    /// null for both Code and Value.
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
    /// Because this derives from List, it keeps duplicates, and no method here checks for an
    /// existing code. Calling an Add method twice for one family leaves two entries with the same
    /// code.
    /// </summary>
    internal class CodeTable : List<CodeEntry>
    {
        public const string SectiesUnGenCode = "41";
        public const string SectiesAscCode = "42";

        public const string MeetpuntenUnGenCode = "51";
        public const string MeetpuntenAscCode = "52";

        public const string UitvoerlocatiesUnGenCode = "61";
        public const string UitvoerlocatiesAscCode = "62";

        public const string BronnenputtenUnGenCode = "71";
        public const string BronnenputtenAscCode = "72";

        /// <summary>
        /// Line codes 83 and 84 are numerically above the point codes 81 and 82, so numeric order
        /// does not follow declaration order.
        /// </summary>
        public const string RivierKilometerLijnenUnGenCode = "83";
        public const string RivierKilometerLijnenAscCode = "84";

        public const string RivierKilometerPuntenUnGenCode = "81";
        public const string RivierKilometerPuntenAscCode = "82";

        public const string KunstwerkenUnGenCode = "91";
        public const string KunstwerkenAscCode = "92";

        /// <summary>
        /// Routes and events interleave: 101 and 102 are the UnGen codes and 103 and 104 the Asc
        /// codes, so each family's pair is not consecutive.
        /// </summary>
        public const string OverlatenRoutesUnGenCode = "101";
        public const string OverlatenRoutesAscCode = "103";

        public const string OverlatenEventsUnGenCode = "102";
        public const string OverlatenEventsAscCode = "104";

        /// <summary>
        /// The rivier assen, hoogwatervrij and bodemhoogte families each have a single code, so
        /// their Add methods take one file name.
        /// </summary>
        public const string RivierAssenUnGenCode = "105";

        public const string HoogwatervrijUnGenCode = "151";

        public const string BodemhoogteAscCode = "131";

        /// <summary>
        /// For example, AddSecties("a", "b") appends ("41", "a") then ("42", "b"). A null name is
        /// stored unchanged.
        /// </summary>
        public void AddSecties(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(SectiesUnGenCode, unGenFileFullName));
            Add(new CodeEntry(SectiesAscCode, ascFileFullName));
        }

        public void AddMeetpunten(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(MeetpuntenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(MeetpuntenAscCode, ascFileFullName));
        }

        public void AddUitvoerlocaties(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(UitvoerlocatiesUnGenCode, unGenFileFullName));
            Add(new CodeEntry(UitvoerlocatiesAscCode, ascFileFullName));
        }

        public void AddBronnenPutten(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(BronnenputtenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(BronnenputtenAscCode, ascFileFullName));
        }

        public void AddRivierKilometerLijnen(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(RivierKilometerLijnenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(RivierKilometerLijnenAscCode, ascFileFullName));
        }

        public void AddRivierKilometerPunten(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(RivierKilometerPuntenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(RivierKilometerPuntenAscCode, ascFileFullName));
        }

        public void AddKunstwerken(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(KunstwerkenUnGenCode, unGenFileFullName));
            Add(new CodeEntry(KunstwerkenAscCode, ascFileFullName));
        }

        public void AddOverlatenRoutes(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(OverlatenRoutesUnGenCode, unGenFileFullName));
            Add(new CodeEntry(OverlatenRoutesAscCode, ascFileFullName));
        }

        public void AddOverlatenEvents(string unGenFileFullName, string ascFileFullName)
        {
            Add(new CodeEntry(OverlatenEventsUnGenCode, unGenFileFullName));
            Add(new CodeEntry(OverlatenEventsAscCode, ascFileFullName));
        }

        /// <summary>
        /// Adds a single UnGen entry with code 105, since this family has no Asc code.
        /// </summary>
        public void AddRivierAssen(string unGenFileFullName)
        {
            Add(new CodeEntry(RivierAssenUnGenCode, unGenFileFullName));
        }

        public void AddHoogwatervrij(string unGenFileFullName)
        {
            Add(new CodeEntry(HoogwatervrijUnGenCode, unGenFileFullName));
        }

        /// <summary>
        /// Adds a single Asc entry with code 131. Its code falls between the kunstwerken and
        /// hoogwatervrij codes.
        /// </summary>
        public void AddBodemhoogte(string ascFileFullName)
        {
            Add(new CodeEntry(BodemhoogteAscCode, ascFileFullName));
        }
    }
}
