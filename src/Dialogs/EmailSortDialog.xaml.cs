/*
 * Lets the user pick one sort column and a sort order, editing the shared
 * MainWindow.MasterColumnList directly rather than a copy. On load the list is bound and the combo
 * box shows the stored AppsVariables.SortOrder. Apply saves the combo index back, while Exit
 * leaves it unchanged, though column choices already made remain in the shared list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ObsaTra.Models;

namespace ObsaTra.Dialogs
{
    public partial class EmailSortDialog : Window
    {
        private ICollectionView lstView;

        private List<ListViewColumns> ColumnList
        {
            get;
            set;
        }

        public EmailSortDialog()
        {
            InitializeComponent();
            // Pressing the left button anywhere on the window and dragging moves the window.
            MouseLeftButtonDown += Window_MouseLeftButtonDown;
            ColumnList = MainWindow.MasterColumnList;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lstColumns.ItemsSource = MainWindow.MasterColumnList;
            lstView = CollectionViewSource.GetDefaultView(MainWindow.MasterColumnList);
            lstView.Refresh();
            // The stored integer becomes the combo index directly, so the combo's item order
            // defines what each SortOrder value means.
            cmbSort.SelectedIndex = AppsVariables.SortOrder;
        }

        private void ExitBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnApplyFilter_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // The order is saved only here, so closing through Exit discards a changed sort order.
            AppsVariables.SortOrder = cmbSort.SelectedIndex;
            Close();
        }

        private void lstCheckBoxex_Checked(object sender, RoutedEventArgs e)
        {
            var rdbt = (System.Windows.Controls.RadioButton)sender;
            foreach (var item in MainWindow.MasterColumnList)
            {
                // Columns are matched by the radio button's text. For example, checking "Date"
                // deselects every other column, and if no name matches, all columns end up
                // deselected.
                if (item.ColumnName != rdbt.Content.ToString())
                {
                    item.IsSelected = false;
                }
                else
                {
                    item.IsSelected = true;
                    lstColumns.SelectedItem = item;
                }
            }

            lstColumns.ItemsSource = MainWindow.MasterColumnList;
            lstView = CollectionViewSource.GetDefaultView(MainWindow.MasterColumnList);
            lstView.Refresh();
        }

        private void EmailSortingForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This runs however the dialog closes, whether through Exit, Apply or the window
            // frame, so the main window is always re-enabled.
            Application.Current.MainWindow.IsEnabled = true;
        }
    }
}
