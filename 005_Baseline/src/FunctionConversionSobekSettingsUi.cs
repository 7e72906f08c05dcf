/*
 * Holds two lists of Sobek conversion settings, seeded with default strings, and edits them
 * through two modal forms. ExecuteOptions builds eight numeric controls from Options and
 * ExecuteLevels builds two integer controls from LevelsPerSection; on OK each method refills its
 * list in place with the controls' ReturnValue objects. Because the properties return the same
 * list instances, a caller holding a reference sees the edits, and a later call seeds its form
 * from the edited values. Seeding converts every entry to an invariant-culture string first, so it
 * reads both the initial strings and values stored after an earlier OK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// Executes the user interface for the Sobek settings ui 
    /// </summary>
    public class FunctionConversionSobekSettingsUi
    {
        /// <summary>
        /// List with the input for options
        /// </summary>
        public List<object> Options
        {
            // Returns the live list, so any change a caller makes is what the next ExecuteOptions
            // shows.
            get { return options; }
        }

        /// <summary>
        /// List with the input for levels per section
        /// </summary>
        public List<object> LevelsPerSection
        {
            get { return levelsPerSection; }
        }

        /// <summary>
        /// Kept in fields but replaced by a new form on every call.
        /// </summary>
        private BaseForm optionsForm;
        private BaseForm levelsPerSectionForm;
        /// <summary>
        /// Positional defaults: indices 0 to 5 seed the decimal controls in order, and 6 and 7 seed
        /// two integer controls limited to 0..1; each default lies inside its control's range, e.g.
        /// "9" in 0..100.
        /// </summary>
        private readonly List<object> options = new List<object>
        {
            "9",
            "0.75",
            "2.00",
            "2.5",
            "0.15",
            "1",
            "1",
            "1"
        };

        /// <summary>
        /// The defaults 20 and 15 already meet the rule ExecuteLevels enforces, that the first
        /// value is strictly greater than the second.
        /// </summary>
        private readonly List<object> levelsPerSection = new List<object>
        {
            "20",
            "15"
        };

        /// <summary>
        /// Executes the user interface for the options 
        /// </summary>
        /// <param name="helpNamedDestination">Destination help</param>
        public void ExecuteOptions(string helpNamedDestination)
        {
            optionsForm = new BaseForm(Baseline_UI.LblSobekOptions, new ButtonBarContents(true, true, true), helpNamedDestination);

            // Reused for both integer entries; a failed TryParse leaves it 0, which is still
            // inside the 0..1 range.
            int tmpInt;

            // An entry like "0.75" parses to 0.75 whatever the UI culture; anything
            // ParseToDoubleCultureInvariant rejects throws out of this method before the form is
            // shown.
            double tmpDouble = ParseToDoubleCultureInvariant(Convert.ToString(Options[0], CultureInfo.InvariantCulture));
            var option1Control = optionsForm.AddNumberControl(Baseline_UI.LblSobekOption1, tmpDouble);
            option1Control.MinValue = 0;
            option1Control.MaxValue = 100;

            tmpDouble = ParseToDoubleCultureInvariant(Convert.ToString(Options[1], CultureInfo.InvariantCulture));
            var option2Control = optionsForm.AddNumberControl(Baseline_UI.LblSobekOption2, tmpDouble);
            option2Control.MinValue = 0;
            option2Control.MaxValue = 2;

            tmpDouble = ParseToDoubleCultureInvariant(Convert.ToString(Options[2], CultureInfo.InvariantCulture));
            var option3Control = optionsForm.AddNumberControl(Baseline_UI.LblSobekOption3, tmpDouble);
            option3Control.MinValue = 0;
            option3Control.MaxValue = 20;

            tmpDouble = ParseToDoubleCultureInvariant(Convert.ToString(Options[3], CultureInfo.InvariantCulture));
            var option4Control = optionsForm.AddNumberControl(Baseline_UI.LblSobekOption4, tmpDouble);
            option4Control.MinValue = 0;
            option4Control.MaxValue = 10;

            tmpDouble = ParseToDoubleCultureInvariant(Convert.ToString(Options[4], CultureInfo.InvariantCulture));
            var option5Control = optionsForm.AddNumberControl(Baseline_UI.LblSobekOption5, tmpDouble);
            option5Control.MinValue = 0;
            option5Control.MaxValue = 1;

            tmpDouble = ParseToDoubleCultureInvariant(Convert.ToString(Options[5], CultureInfo.InvariantCulture));
            var option6Control = optionsForm.AddNumberControl(Baseline_UI.LblSobekOption6, tmpDouble);
            // Only a lower bound is set for this control.
            option6Control.MinValue = 1;

            // An entry that is not a plain integer, such as "1.0", fails to parse and seeds the
            // control with 0.
            int.TryParse(Options[6].ToString(), out tmpInt);
            var option9Control = optionsForm.AddIntegerControl(Baseline_UI.LblSobekOption9, tmpInt);
            option9Control.MinValue = 0;
            option9Control.MaxValue = 1;

            int.TryParse(Options[7].ToString(), out tmpInt);
            var option10Control = optionsForm.AddIntegerControl(Baseline_UI.LblSobekOption10, tmpInt);
            option10Control.MinValue = 0;
            option10Control.MaxValue = 1;

            optionsForm.ShowDialog();

            if (optionsForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // Clear and Add refill the same list instance in the original order, so every
                // index keeps its meaning; Cancel leaves the list untouched.
                Options.Clear();
                Options.Add(option1Control.ReturnValue);
                Options.Add(option2Control.ReturnValue);
                Options.Add(option3Control.ReturnValue);
                Options.Add(option4Control.ReturnValue);
                Options.Add(option5Control.ReturnValue);
                Options.Add(option6Control.ReturnValue);
                Options.Add(option9Control.ReturnValue);
                Options.Add(option10Control.ReturnValue);
            }
        }

        /// <summary>
        /// Executes the user interface for the levels per section 
        /// </summary>
        /// <param name="helpNamedDestination">Destination help</param>
        public void ExecuteLevels(string helpNamedDestination)
        {
            levelsPerSectionForm = new BaseForm(Baseline_UI.LblSobekLevelsPerSection, new ButtonBarContents(true, true, true), helpNamedDestination);

            int tmpInt;

            int.TryParse(LevelsPerSection[0].ToString(), out tmpInt);
            var option7Control = levelsPerSectionForm.AddIntegerControl(string.Format(Baseline_UI.LblSobekOption7, Baseline_UI.LblSobekOption8RangeMin6Max100), tmpInt);
            option7Control.MinValue = 6;
            option7Control.MaxValue = 100;

            int.TryParse(LevelsPerSection[1].ToString(), out tmpInt);
            var option8Control = levelsPerSectionForm.AddIntegerControl(string.Format(Baseline_UI.LblSobekOption8, Baseline_UI.LblSobekOption8RangeMin3Max99), tmpInt);
            option8Control.MinValue = 3;
            option8Control.MaxValue = 99;

            levelsPerSectionForm.ShowDialog();

            if (levelsPerSectionForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // Accepted only when the first value is strictly greater: 20 and 15 pass, 15 and
                // 15 do not; on rejection a message is shown, the form is not reopened and the
                // previous values stay.
                if (Convert.ToInt32(option7Control.ReturnValue) > Convert.ToInt32(option8Control.ReturnValue))
                {
                    LevelsPerSection.Clear();
                    LevelsPerSection.Add(option7Control.ReturnValue);
                    LevelsPerSection.Add(option8Control.ReturnValue);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Baseline_UI.ErrorTotalNumberOfLevels, option7Control.ReturnValue, option8Control.ReturnValue));
                }
            }
        }

        /// <summary>
        /// Only a decimal point is allowed, so "2.00" gives 2.0 but "-1", " 1", "1,5" or "1e3"
        /// throw a BaselineException.
        /// </summary>
        private double ParseToDoubleCultureInvariant(string aNumberString)
        {
            double aOutputDouble;
            if (double.TryParse(aNumberString, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture.NumberFormat, out aOutputDouble))
            {
                return aOutputDouble;
            }

            throw new BaselineException($"{aNumberString} is not a valid number format");
        }
    }
}
