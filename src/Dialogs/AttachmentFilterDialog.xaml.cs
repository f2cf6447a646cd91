/*
 * Filters the main window's message list by each record's AttachmentFile string, using either one
 * condition or two conditions joined by AND or OR, and writes the matches into
 * MainWindow.EmailNumberFilter. Window_Loaded fills the controls from values kept in
 * AppsVariables, so the last choices reappear the next time the dialog opens. The apply button
 * checks any length input first. If the second value box is empty, the choice goes to FilterOne;
 * otherwise it goes to FilterNumberBothAnd or FilterNumberBothOr, which remap the first index
 * through HelperIndex and dispatch on the second index. ApplyFilter then saves the choices and
 * flags back into AppsVariables, while the clear button resets them and empties the result list.
 */
using ObsaTra.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace ObsaTra.Dialogs;

public partial class AttachmentFilterDialog
{
    /// <summary>
    /// Holds the same list object as MainWindow.EmailList, not a copy, because List is a reference
    /// type. The filter methods below read MainWindow.EmailList directly rather than this property.
    /// </summary>
    private List<MessageRecords> EmailList { get; set; }
    /// <summary>
    /// Static, so one value is shared by every instance of this dialog and outlives each window.
    /// </summary>
    public static List<EmailDomainStats> DomainFilter { get; set; }

    /// <summary>
    /// InitializeComponent must run first so the named controls exist before any handler touches
    /// them.
    /// </summary>
    public AttachmentFilterDialog()
    {
        InitializeComponent();
        EmailList =MainWindow.EmailList; 
        // The handler is attached in code, so a left press anywhere on the window that is not
        // handled lower down starts a drag.
        MouseLeftButtonDown += Window_MouseLeftButtonDown;
    }
    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove only works while the left mouse button is down, which holds here because it
        // runs from the left-button-down event.
        DragMove();
    }
    /// <summary>
    /// Restores the dialog to the state ApplyFilter last saved, or to the values
    /// btnClearFilter_Click reset, so reopening shows the previous filter.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // The stored numbers are combo indexes, so they must match the item order of the two combo
        // boxes (0 through 8, as FilterOne reads them).
        cmbFilterContent.SelectedIndex = AppsVariables.defFilterNumber1;
        cmbFilterContent2.SelectedIndex = AppsVariables.defFilterNumber2;

        // Both radio buttons are set explicitly, so exactly one of AND and OR is checked whatever
        // the stored flag is.
        if (AppsVariables.defFilterOperatorAnd)
        {
            OptAND.IsChecked = true;
            OptOR.IsChecked = false;
        }
        else
        {
            OptAND.IsChecked = false;
            OptOR.IsChecked = true;
        }

        txtValueContent1.Text = AppsVariables.strValueNumber1;
        txtValueContent2.Text = AppsVariables.strValueNumber2;


        // The clear button is shown only when a filter is active. Nothing here hides it again, so
        // its starting visibility comes from the markup.
        if (MainWindow.FilterApplied==true)
        {
            btnClearFilterContent.Visibility = Visibility.Visible;
        }

    }

    /// <summary>
    /// Closes without setting DialogResult and without saving anything to AppsVariables, so the
    /// stored choices and EmailNumberFilter stay as they were.
    /// </summary>
    private void ExitBtn_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Validates, filters, then saves. Every early return leaves EmailNumberFilter and
    /// AppsVariables untouched and keeps the dialog open with the error shown.
    /// </summary>
    private void btnApplyFilter_Click(object sender, RoutedEventArgs e)
    {

        // Indexes 7 and 8 are the length conditions, and only those need a number. The text
        // conditions accept any text, including an empty string.
        if (cmbFilterContent.SelectedIndex.Equals(7) || cmbFilterContent.SelectedIndex.Equals(8))
        {
            // An empty string is caught here before IsNumeric, so the user gets the "number of
            // digit" message rather than the numeric-format one.
            if (txtValueContent1.Text.Equals(""))
            {
                lblErrorFilter1.Text = "Please enter number of digit.";
                lblErrorFilter1.Visibility = Visibility.Visible;
                // Moves focus back to the first value box so the user can correct it straight
                // away.
                FocusManager.SetFocusedElement(this, txtValueContent1);
                return;
            }
            else
            {
                // IsNumeric accepts more than whole numbers. For example, "3.5" passes here, but
                // Convert.ToInt32 later fails on it, so that filter falls back to a length of 10.
                if (IsNumeric(txtValueContent1.Text) == false)
                {
                    lblErrorFilter1.Text = "Please enter length in numeric.";
                    lblErrorFilter1.Visibility = Visibility.Visible;
                    FocusManager.SetFocusedElement(this, txtValueContent1);
                    return;
                }
            }
        }

        // An empty second value means the second condition is ignored completely, whatever is
        // chosen in the second combo or the AND/OR buttons.
        if (txtValueContent2.Text.Equals(""))
        {
            // The first value goes through unchanged, so for the text conditions an empty first
            // value still filters. For example, Contains("") matches every record.
            FilterOne(txtValueContent1.Text, cmbFilterContent.SelectedIndex);
        }
        else
        {

            // This branch is reached only when the second value box is non-empty, so only the
            // numeric-format check below can stop it.
            if (cmbFilterContent2.SelectedIndex.Equals(7) || cmbFilterContent2.SelectedIndex.Equals(8))
            {
                if (txtValueContent2.Text.Equals(""))
                {
                    lblErrorFilter2.Text = "Please enter number of digit.";
                    lblErrorFilter2.Visibility = Visibility.Visible;
                    // Hides the first error label, so only the message for the field now in error
                    // is visible.
                    lblErrorFilter1.Visibility = Visibility.Hidden;
                    FocusManager.SetFocusedElement(this, txtValueContent2);
                    return;
                }
                else
                {
                    if (IsNumeric(txtValueContent2.Text) == false)
                    {
                        lblErrorFilter2.Text = "Please enter length in numeric.";
                        lblErrorFilter2.Visibility = Visibility.Visible;
                        lblErrorFilter1.Visibility = Visibility.Hidden;
                        FocusManager.SetFocusedElement(this, txtValueContent2);
                        return;
                    }
                }
            }

            // IsChecked is a nullable bool, so the comparison with true treats an unset OR button
            // the same as AND.
            if (OptOR.IsChecked == true)
            {
                // Argument order is first value, first index, second index, second value. Both
                // dispatchers take it in this order and fill EmailNumberFilter before ApplyFilter
                // runs.
                FilterNumberBothOr(txtValueContent1.Text, cmbFilterContent.SelectedIndex, cmbFilterContent2.SelectedIndex, txtValueContent2.Text);
            }
            else
            {
                FilterNumberBothAnd(txtValueContent1.Text, cmbFilterContent.SelectedIndex, cmbFilterContent2.SelectedIndex, txtValueContent2.Text);
            }
        }

        // Runs only after a filter method has rebuilt EmailNumberFilter; the validation returns
        // above never reach it.
        ApplyFilter();
    }
    /// <summary>
    /// Saves the current control state so Window_Loaded can restore it, and sets the filter flags
    /// that the main window reads.
    /// </summary>
    private void ApplyFilter()
    {
        // Setting DialogResult to true makes ShowDialog return true to the caller, provided the
        // dialog was shown with ShowDialog.
        DialogResult = true;
        MainWindow.FilterApplied = true;
        AppsVariables.defFilterNumber1 = cmbFilterContent.SelectedIndex;
        AppsVariables.defFilterNumber2 = cmbFilterContent2.SelectedIndex;
        // .Value assumes OptAND.IsChecked is never null. Window_Loaded always sets it to true or
        // false.
        AppsVariables.defFilterOperatorAnd = OptAND.IsChecked.Value;
        AppsVariables.strValueNumber1 = txtValueContent1.Text;
        AppsVariables.strValueNumber2 = txtValueContent2.Text;

        // These flags mark that this dialog's filter is the active one: the content flag is set
        // and the user and domain flags are cleared.
        AppsVariables.filterContent = true;
        AppsVariables.filterUser = false ;
        AppsVariables.filterDomain = false ;
        AppsVariables.filter = "number";
        // Closing raises NumberFilterForm_Closing, which re-enables the application's main window.
        Close();
    }
    /// <summary>
    /// Marking the event handled drops the typed text, so text that fails the pattern is kept out
    /// of the box. A lone "." typed as its own keystroke fails, because the pattern needs a digit
    /// first.
    /// </summary>
    private void onlyNumeric(object sender, TextCompositionEventArgs e)
    {
        // The unescaped dot matches any character, so the pattern accepts digits, then optionally
        // one character and more digits. For example, "12", "1.5" and "1x5" all match.
        Regex regex = new("^([0-9]+(.[0-9]+)?)$");
        e.Handled = !regex.IsMatch(e.Text);
    }
    /// <summary>
    /// Uses the same pattern as onlyNumeric on the whole string. An empty string fails because at
    /// least one digit is required.
    /// </summary>
    private bool IsNumeric(string value)
    {
        Regex regex = new("^([0-9]+(.[0-9]+)?)$");
        return regex.IsMatch(value);
    }


    #region Header Filter
    /// <summary>
    /// Rebuilds EmailNumberFilter from one condition. NameOperator is the combo index and domain is
    /// the typed value; an index outside 0 to 8 leaves the list empty.
    /// </summary>
    private void FilterOne(string domain, int NameOperator)
    {
        // Clears first, so the result holds only the current matches and never keeps records from
        // an earlier filter.
        MainWindow.EmailNumberFilter.Clear();

        // Combo index meanings: 0 contains, 1 does not contain, 2 equals, 3 does not equal, 4
        // begins with, 5 does not begin with, 6 ends with, 7 length equals, 8 length differs.
        if (NameOperator.Equals(0))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain))));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain))));
        }
        else if (NameOperator.Equals(2))
        {
            // string.Equals here is ordinal and case-sensitive, so "Report.pdf" does not equal
            // "report.pdf". Contains, StartsWith and EndsWith use the default string rules.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain))));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain))));
        }
        else if (NameOperator.Equals(4))
        {
            // StartsWith(string) uses the current culture for comparison, while Contains(string)
            // is ordinal. The two can disagree on some characters.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain))));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain))));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain))));
        }
        else if (NameOperator.Equals(7))
        {
            // The default of 10 is used when the text cannot be converted. For example, "3.5"
            // (which passes IsNumeric) or a number too large for int both leave len at 10.
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            // Compares the string's character count. For example, "a.pdf" has length 5, so it is
            // kept when the value is "5".
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len))));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            // Keeps every record whose AttachmentFile length differs from len. With a value of
            // "5", "a.pdf" is dropped and "ab.pdf" is kept.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len))));
        }
    }

    /// <summary>
    /// The two-condition helpers branch on the first condition in their own order (Contains,
    /// Equals, Not equal, Begins with, Ends with, Does not contain, Does not begin with, then the
    /// two lengths). This gives the helper's branch for each combo index, so that each index means
    /// what it means in FilterOne.
    /// </summary>
    private static readonly int[] HelperIndex = { 0, 5, 1, 2, 3, 6, 4, 7, 8 };

    /// <summary>
    /// Keeps records where both conditions hold. The first index is remapped through HelperIndex;
    /// the second index picks a helper and sets its not flag.
    /// </summary>
    private void FilterNumberBothAnd(string domain, int NameOperator, int NameOperator2, string domain2)
    {
        // Remapping before the dispatch matters because every helper branches on the remapped
        // number. For example, combo index 1 (does not contain) becomes 5, which is the !Contains
        // branch in each helper.
        NameOperator = HelperIndex[NameOperator];
        // Cleared once here, because each helper only appends with AddRange.
        MainWindow.EmailNumberFilter.Clear();
        // An even second index, or 6, passes true (the second test must hold). Odd indexes 1, 3, 5
        // and 8 pass false (it must not hold). There is no negated "ends with" choice.
        if (NameOperator2.Equals(0))
        {
            FilterBothAndContains(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(1))
        {
            FilterBothAndContains(domain, NameOperator, domain2, false);
        }
        else if (NameOperator2.Equals(2))
        {
            FilterBothAndEqualsTo(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(3))
        {
            FilterBothAndEqualsTo(domain, NameOperator, domain2, false);
        }
        else if (NameOperator2.Equals(4))
        {
            FilterBothAndBeginWith(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(5))
        {
            FilterBothAndBeginWith(domain, NameOperator, domain2, false);
        }
        else if (NameOperator2.Equals(6))
        {
            FilterBothAndEndWith(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(7))
        {
            // Index 7 passes true, keeping records whose length equals the second value. Index 8
            // passes false, keeping those whose length differs from it.
            FilterBothAndNumberLength(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(8))
        {
            FilterBothAndNumberLength(domain, NameOperator, domain2, false);
        }
    }
    /// <summary>
    /// Combines the remapped first condition with "contains domain2". The not flag says whether
    /// that second test must be true or false.
    /// </summary>
    private void FilterBothAndContains(string domain, int NameOperator, string domain2, bool not)
    {
        if (NameOperator.Equals(0))
        {
            // Because == binds tighter than &&, this reads as A && (Contains(domain2) == not). For
            // example, with domain "pdf", domain2 "draft" and not false, "report.pdf" is kept and
            // "draft.pdf" is dropped.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            // Helper index 1 is equals, reached from combo index 2 through HelperIndex.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            // Helper index 5 is does not contain, reached from combo index 1.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            // Helper index 6 is does not begin with, reached from combo index 5.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            // Each length branch parses the first value itself, with the same fallback to 10 as
            // FilterOne.
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.Contains(domain2)) == not));
        }
    }
    /// <summary>
    /// Same layout as FilterBothAndContains, but the second test is exact ordinal equality with
    /// domain2.
    /// </summary>
    private void FilterBothAndEqualsTo(string domain, int NameOperator, string domain2, bool not)
    {
        if (NameOperator.Equals(0))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            // With not true, this keeps a record only if it equals both domain and domain2, so two
            // different values give an empty result.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.Equals(domain2)) == not));
        }
    }
    /// <summary>
    /// Same layout as the other AND helpers; the second test is StartsWith(domain2), compared
    /// against not.
    /// </summary>
    private void FilterBothAndBeginWith(string domain, int NameOperator, string domain2, bool not)
    {

        if (NameOperator.Equals(0))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.StartsWith(domain2)) == not));
        }
    }
    /// <summary>
    /// Same layout as the other AND helpers; the second test is EndsWith(domain2). It is only
    /// called with not true, because the combo has no negated ends-with.
    /// </summary>
    private void FilterBothAndEndWith(string domain, int NameOperator, string domain2, bool not)
    {
        if (NameOperator.Equals(0))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.EndsWith(domain2)) == not));
        }
    }
    /// <summary>
    /// The second value is a length here. domain3 is parsed into the int domain2 once, before the
    /// branch, and falls back to 10 when conversion fails.
    /// </summary>
    private void FilterBothAndNumberLength(string domain, int NameOperator, string domain3, bool not)
    {
        // Parsed outside the lambdas, so each record is compared against the same number and the
        // conversion runs only once.
        int domain2 = 10;
        try
        {
            domain2 = Convert.ToInt32(domain3);
        }
        catch { }

        if (NameOperator.Equals(0))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            // Both sides test the length. With len 5, domain2 5 and not true, only length-5
            // strings are kept; with domain2 6 and not true, nothing matches.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            // For example, with len 5, domain2 7 and not true, this keeps strings of length 7,
            // since they also differ from 5.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) && (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
    }

    /// <summary>
    /// The OR counterpart of FilterNumberBothAnd. It uses the same remapping and dispatch, and it
    /// must also clear the list because the helpers only append.
    /// </summary>
    private void FilterNumberBothOr(string domain, int NameOperator, int NameOperator2, string domain2)
    {
        // The same HelperIndex remap as the AND path, so combo indexes mean the same thing in both
        // modes.
        NameOperator = HelperIndex[NameOperator];
        MainWindow.EmailNumberFilter.Clear();
        // The second index is decoded the same way as in the AND dispatcher: even or 6 and 7 pass
        // true, odd and 8 pass false.
        if (NameOperator2.Equals(0))
        {
            FilterBothOrContains(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(1))
        {
            FilterBothOrContains(domain, NameOperator, domain2, false);
        }
        else if (NameOperator2.Equals(2))
        {
            FilterBothOrEqualsTo(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(3))
        {
            FilterBothOrEqualsTo(domain, NameOperator, domain2, false);
        }
        else if (NameOperator2.Equals(4))
        {
            FilterBothOrBeginWith(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(5))
        {
            FilterBothOrBeginWith(domain, NameOperator, domain2, false);
        }
        else if (NameOperator2.Equals(6))
        {
            FilterBothOrEndWith(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(7))
        {
            FilterBothOrNumberLength(domain, NameOperator, domain2, true);
        }
        else if (NameOperator2.Equals(8))
        {
            FilterBothOrNumberLength(domain, NameOperator, domain2, false);
        }
    }
    /// <summary>
    /// Keeps records where the remapped first condition holds or the contains test on domain2
    /// matches not.
    /// </summary>
    private void FilterBothOrContains(string domain, int NameOperator, string domain2, bool not)
    {
        if (NameOperator.Equals(0))
        {
            // Because == binds tighter than ||, this reads as A || (Contains(domain2) == not).
            // With not false, a record is kept if it contains domain or does not contain domain2.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            // Negated first conditions under OR keep most records. For example, with not true,
            // everything except an exact match of domain is kept, plus any exact match that also
            // contains domain2.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            // A record is dropped only when it contains domain and the domain2 test differs from
            // not.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            // With len 5, domain2 "x" and not true, this keeps length-5 strings and any string
            // containing "x".
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.Contains(domain2)) == not));
        }
    }
    /// <summary>
    /// OR form of the equals helper: the first condition or (Equals(domain2) == not).
    /// </summary>
    private void FilterBothOrEqualsTo(string domain, int NameOperator, string domain2, bool not)
    {
        if (NameOperator.Equals(0))
        {
            // With not false, almost every record is kept. Only records that equal domain2 exactly
            // and do not contain domain are left out.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) || (E.AttachmentFile.Equals(domain2)) == not));
        }

        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.Equals(domain2)) == not));
        }
    }
    /// <summary>
    /// OR form of the begins-with helper: the first condition or (StartsWith(domain2) == not).
    /// </summary>
    private void FilterBothOrBeginWith(string domain, int NameOperator, string domain2, bool not)
    {

        if (NameOperator.Equals(0))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.StartsWith(domain2)) == not));
        }
    }
    /// <summary>
    /// OR form of the ends-with helper. It is only reached with not true, so it keeps records
    /// meeting the first condition or ending with domain2.
    /// </summary>
    private void FilterBothOrEndWith(string domain, int NameOperator, string domain2, bool not)
    {

        if (NameOperator.Equals(0))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.EndsWith(domain2)) == not));
        }
    }
    /// <summary>
    /// As in the AND length helper, the second value is parsed once into domain2, with 10 as the
    /// fallback.
    /// </summary>
    private void FilterBothOrNumberLength(string domain, int NameOperator, string domain3, bool not)
    {
        int domain2 = 10;
        try
        {
            domain2 = Convert.ToInt32(domain3);
        }
        catch { }

        if (NameOperator.Equals(0))
        {
            // For example, with domain "pdf", a second value of "8" and not true, "a.pdf"
            // (contains "pdf") and "notes.tx" (length 8) are both kept.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(1))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(2))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Equals(domain)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(3))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(4))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.EndsWith(domain)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(5))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Contains(domain)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(6))
        {
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.StartsWith(domain)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(7))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            // With len 5, domain2 7 and not true, strings of length 5 or 7 are kept.
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
        else if (NameOperator.Equals(8))
        {
            int len = 10;
            try
            {
                len = Convert.ToInt32(domain);
            }
            catch { }
            // With not true, every string whose length is not len is kept, plus any of length len
            // that also equals domain2 (possible only when the two numbers match).
            MainWindow.EmailNumberFilter.AddRange(MainWindow.EmailList.Where(E => (!E.AttachmentFile.Length.Equals(len)) || (E.AttachmentFile.Length.Equals(domain2)) == not));
        }
    }
    #endregion

    /// <summary>
    /// Empty handler; changing the selection has no effect until the apply button is pressed.
    /// </summary>
    private void cmbCount_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// Empty handler, so changing the selection neither filters nor validates anything by itself.
    /// </summary>
    private void cmbFilter_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// Resets the filter state and empties the result list. Unlike ApplyFilter, it does not call
    /// Close; the window closes through the DialogResult assignment.
    /// </summary>
    private void btnClearFilter_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult on a dialog shown with ShowDialog closes it and returns true, so
        // the caller reacts the same way as to an applied filter.
        DialogResult = true;
        // The main window's flag goes false here, so Window_Loaded hides nothing, but the clear
        // button is no longer turned visible on the next opening.
        MainWindow.FilterApplied = false;
        // Resets shared values that this dialog never reads, as well as its own.
        AppsVariables.defFilter = 0;
        AppsVariables.defCount = 7;
        AppsVariables.defName = 0;
        AppsVariables.strName = "";
        AppsVariables.strValue1 = "25";
        AppsVariables.strValue2 = "";
        // This dialog's own stored choices go back to their starting values too, so the next
        // opening shows no old filter.
        AppsVariables.defFilterNumber1 = 0;
        AppsVariables.defFilterNumber2 = 0;
        AppsVariables.defFilterOperatorAnd = true;
        AppsVariables.strValueNumber1 = "(";
        AppsVariables.strValueNumber2 = "";
        // The counterpart of ApplyFilter setting filterContent to true. The user and domain flags
        // and filter are left as they were.
        AppsVariables.filterContent = false;
        // Clearing the shared list leaves the main window with no filtered records from this
        // dialog.
        MainWindow.EmailNumberFilter.Clear();
    }

    /// <summary>
    /// Runs on every close path (exit button, apply, clear), so the main window is re-enabled
    /// however the dialog ends.
    /// </summary>
    private void NumberFilterForm_Closing(object sender, CancelEventArgs e)
    {
        // Application.Current.MainWindow is the application's designated main window.
        Application.Current.MainWindow.IsEnabled = true;
    }
}
