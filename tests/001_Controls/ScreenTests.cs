namespace Suite.Tests.Controls
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using ALVORIA.CrmDataProvider.Forms;
    using ALVORIA.CrmDataProvider.UserControls;
    using Xunit;

    public class ScreenTests
    {
        [Fact]
        public void SharedControls_OpenOnAForm()
        {
            var controls = new Control[]
            {
                new ucMetaDataList(), new ucExtendedConfigLaunch(), new LabelDPI(),
                new XmlView(), new InfoListItem(), new InfoListItem2013(), new InfoListItemContainer(), new ALVORIA.CrmDataProvider.ListMenuControl.ListMenuControl(),
            };
            using (var form = new Form())
            {
                foreach (var control in controls)
                {
                    var panel = new Panel();
                    panel.Controls.Add(control);
                    form.Controls.Add(panel);
                }
                form.Show();
                Application.DoEvents();
                foreach (var control in controls)
                    Assert.True(control.Created, control.GetType().Name);
            }
            foreach (Form splash in new Form[] { new ALVORIA.CrmDataProvider.Helper.DefaultSplashScreen(), new CrmDataProvider.Helper.AdvancedSplashScreen() })
                using (splash)
                {
                    splash.Show();
                    Application.DoEvents();
                    Assert.True(splash.Created, splash.GetType().Name);
                }
        }

        [Fact]
        public void EnableMsGraph_ClosedWithoutConsent_GivesNoConsent()
        {
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) => { timer.Stop(); foreach (Form f in Application.OpenForms) if (f is FrmEnableMsGraph) { f.Close(); break; } };
            timer.Start();

            Assert.Null(FrmEnableMsGraph.GetConsent(tenant => new Uri("https://127.0.0.1/consent/" + tenant)));
        }
    
        [Fact]
        public void CheckedListBoxColumn_TakesOnlyItsCell_AndItsEditorStartsFromTheCellsChecks()
        {
            var column = new CheckedListBoxColumn { CellTemplate = new CheckedListBoxCell() };
            Assert.Throws<InvalidCastException>(() => column.CellTemplate = new DataGridViewTextBoxCell());

            using (var form = new Form())
            {
                var grid = new DataGridView { Dock = DockStyle.Fill };
                grid.Columns.Add(column);
                form.Controls.Add(grid);
                form.Show();
                grid.Rows.Add();
                var cell = (CheckedListBoxCell)grid.Rows[0].Cells[0];
                cell.ListBox.Items.AddRange(new object[] { "read", "write" });
                cell.ListBox.SetItemChecked(1, true);

                grid.CurrentCell = cell;
                Assert.True(grid.BeginEdit(false));
                var editor = (CheckedListBoxColumnEditingControl)grid.EditingControl;
                Assert.Equal(new object[] { "read", "write" }, editor.Items.Cast<object>());
                Assert.Equal(new object[] { "write" }, editor.CheckedItems.Cast<object>());
            }
        }
    }
}
