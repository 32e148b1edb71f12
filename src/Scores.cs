/*
 * Holds one gymnast's entry and competition details together with a 13-slot score row, as
 * observable properties a bound view can follow. Slots 0 to 5 hold skill deductions, slot 10 the
 * Ex value, slot 11 the Cn value and slot 12 the total. In Tariffs, -1 marks a slot that has not
 * been entered yet. ClearScores resets the arrays, NextDeduction picks the next slot to fill, and
 * Recalculate turns Tariffs into the running Totals row; nothing here calls Recalculate
 * automatically after Tariffs changes.
 */
using System;
#nullable disable
namespace G_Judge
{
    public partial class Scores : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// Assigns the backing fields directly, so no change notifications are raised during
        /// construction; numScores comes out as 8, six skills plus two.
        /// </summary>
        public Scores()
        {
            version = "";
            hasConcurrent = false;
            hasNumSkills = false;
            hasLabels = false;
            dMTFrom7 = false;
            dMTOneSkill = 9;
            competition = "";
            venue = "";
            theDate = "";
            gymnastName = " ";
            gymnastLabel = " ";
            clubName = " ";
            className = " ";
            grade = " ";
            gender = " ";
            ageGroup = " ";
            discipline = "FLR";
            numSkills = maxSkills;
            numScores = numSkills + 2;
            scoreStatus = "NoConnection";
            round = 1;
            gymnastID = 0;

            ClearScores();
        }
        // Score arrays
        public const int maxSkills = 6;

        /// <summary>
        /// Positions in the 13-element score arrays; slots 6 to 9 sit between the skills and
        /// ExIndex and are not checked by AllScoresEntered, AnyScoresEntered or NextDeduction.
        /// </summary>
        public const int CnIndex = 11;
        public const int ExIndex = 10;
        public const int TotalIndex = 12;
        public const int MaxIndex = 12;

        public void ClearScores()
        {
            StartValues = [5,
            10,
            10,
            5, 3, 3,
            0, 0, 0, 0, 0, 0, // Zero the rest
            0]; // Total
            Tariffs = [ -1, -1, -1, -1, -1, -1,
            -1, -1, -1, -1, -1, -1, -1 ]; // All skills' tariffs (-1 if not yet assigned)
            Totals = new double[13];    // score row
        }
        /// <summary>
        /// True only when none of the six skills, Ex or Cn is still -1.
        /// </summary>
        public bool AllScoresEntered()
        {
            for (int i = 0; i < maxSkills; i++)
                if (Tariffs[i] < 0) return false;
            if (Tariffs[CnIndex] < 0) return false;
            if (Tariffs[ExIndex] < 0) return false;
            return true;
        }
        /// <summary>
        /// True as soon as any of the six skills, Ex or Cn is 0 or more, so an entered 0 counts as
        /// entered.
        /// </summary>
        public bool AnyScoresEntered()
        {
            for (int i = 0; i < maxSkills; i++)
                if (Tariffs[i] >= 0) return true;
            if (Tariffs[CnIndex] >= 0) return true;
            if (Tariffs[ExIndex] >= 0) return true;
            return false;
        }

        // reset all score/gymnast related data
        public void ClearEntrant()
        {
            // Clear gymnast properties
            GymnastName = " ";
            // Goes through the generated property setters, unlike the constructor, so bound views
            // are notified of each reset.
            GymnastLabel = " ";
            ClubName = " ";
            ClassName = " ";
            Grade = " ";
            Gender = " ";
            AgeGroup = " ";
            Discipline = "FLR";

            GymnastID = 0;

            // Clear scores
            ClearScores();
        }

        public bool Recalculate()
        {
            // If no scores have been entered, keep the score as 0
            double[] totals = new double[13];
            // Starts from 10 once anything is entered, adds Cn/10 and subtracts skill 0's
            // tariff/10; with Cn 5 and skill 0 at 3 this gives 10 + 0.5 - 0.3 = 10.2.
            totals[0] = (AnyScoresEntered() ? 10.0 : 0.0) +
                (Tariffs[CnIndex] < 0 ? 0.0 : Tariffs[CnIndex] / 10.0) -
                (Tariffs[0] < 0 ? 0.0 : Tariffs[0] / 10.0);
            // Running subtraction over slots 1 to 10, so Ex in slot 10 is deducted last; with
            // skills 1 to 5 at 3 and Ex at 10, 10.2 falls to 8.7 and then to 7.7.
            for (int i = 1; i < CnIndex; i++)
            {
                // If the skill isn't entered, the total stays the same
                if (Tariffs[i] >= 0) totals[i] = totals[i - 1] - (Tariffs[i] / 10.0);
                else totals[i] = totals[i - 1];
            }
            // The Cn and total slots both take the final score, clamped so it never drops below 0.
            totals[CnIndex] = Math.Max(0, totals[ExIndex]);
            totals[TotalIndex] = totals[CnIndex];
            // Assigning a new array instead of editing in place gives the generated setter a new
            // reference, so it raises its change notification.
            Totals = totals;
            // Always reports success.
            return true;

        }

        /// <summary>
        /// Order is Cn, then Ex, then the lowest unentered skill; once all of these are entered it
        /// falls back to Cn.
        /// </summary>
        public int NextDeduction()
        {
            // not yet assigned
            if (Tariffs[CnIndex] < 0) return CnIndex;
            if (Tariffs[ExIndex] < 0) return ExIndex;
            for (int i = 0; i < maxSkills; i++)
            {
                if (Tariffs[i] < 0) return i;
            }

            return CnIndex;

        }

        [ObservableProperty]
        bool hasConcurrent;

        [ObservableProperty]
        bool hasNumSkills;

        [ObservableProperty]
        bool hasLabels;

        [ObservableProperty]
        bool dMTFrom7;
        [ObservableProperty]
        int dMTOneSkill;
        [ObservableProperty]
        string version;

        [ObservableProperty]
        string competition;

        [ObservableProperty]
        string venue;

        [ObservableProperty]
        string theDate;

        [ObservableProperty]
        string gymnastLabel;

        [ObservableProperty]
        string gymnastName;

        [ObservableProperty]
        string clubName;

        [ObservableProperty]
        string className;

        [ObservableProperty]
        string grade;

        [ObservableProperty]
        string gender;

        [ObservableProperty]
        string ageGroup;

        [ObservableProperty]
        string scoreStatus;

        [ObservableProperty]
        string discipline;

        [ObservableProperty]
        string totalScoreText;

        /// <summary>
        /// Set to maxSkills in the constructor; the score methods loop over maxSkills, not this
        /// value.
        /// </summary>
        [ObservableProperty]
        int numSkills;

        [ObservableProperty]
        int numScores;

        [ObservableProperty]
        int[] startValues;

        [ObservableProperty]
        int[] tariffs; // All skills' tariffs (-1 if not yet assigned)
        [ObservableProperty]
        double[] totals;    // score row totals

        [ObservableProperty]
        int round;

        [ObservableProperty]
        int gymnastID; // Record ID in the DB

    }
}
