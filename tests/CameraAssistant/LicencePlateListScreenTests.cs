/*
 * Drives the licence plate list screen in a WinForms form. It empties the stored lists, creates a
 * list, leaves its new plate row and its name empty, and saves it. It then pumps messages until
 * the save is synchronised, and selects a list again. The save must leave one stored list with an
 * empty name and no plates, and that list must still be selectable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CameraAssistantExtension.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.CameraAssistant
{
    /// <summary>The licence plate list screen of the Management Client's "Licence plate lists" node.</summary>
    [Collection("VideoOS site")]
    public class LicencePlateListScreenTests
    {
        private static IEnumerable<Control> All(Control control)
        {
            // Returns every control below the given one depth-first, each parent before its
            // children; the control itself is not included.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        [Fact]
        public void AnotherListIsSelectedAfterOneWasSavedWithAnEmptyName()
        {
            // The control awaits on the WinForms thread.
            WinFormsThread.Run(() =>
            {
                // The site's logon user is an administrator, who sees every list.
                SiteFile.Load(SiteFile.DefaultPath());
                var service = new AlpvListService();
                service.RefreshCache();
                // Deletes every stored list so the screen starts with none.
                service.GetLists(false).ForEach(service.DeleteList);
                var manager = new LicensePlateListManagement();
                using (var form = new Form())
                {
                    form.Controls.Add(manager.GenerateDetailUserControl());
                    form.Show();
                    var controls = All(form).ToList();
                    var listBox = controls.OfType<ListBox>().Single();
                    var grid = controls.OfType<DataGridView>().Single();
                    var newList = controls.OfType<Button>().Single(b => b.Text == "New list");

                    newList.PerformClick();
                    // The new row is entered and left empty.
                    grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
                    // Clearing the first text box gives the list the empty name this test is
                    // about.
                    controls.OfType<TextBox>().First().Text = string.Empty;
                    controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                    // Polls for up to 30 seconds, pumping messages, until some stored list reports
                    // synchronised.
                    var until = DateTime.UtcNow.AddSeconds(30);
                    while (!service.GetLists(false).Any(l => l.IsSynchronized) && DateTime.UtcNow < until)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    // A second New list click followed by selecting the first row is the step that
                    // must still work after the empty-named save.
                    newList.PerformClick();
                    listBox.SelectedIndex = 0;

                    Assert.Equal(string.Empty, ((LicensePlateList)listBox.SelectedItem).Name);
                    Assert.Empty(service.GetLists(false).Single().Elements);
                }
                // The manager is disposed after the form is gone.
                manager.Dispose();
            });
        }
    }
}
