using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Win32;
using Microsoft.Xrm.Sdk.Discovery;
using Xunit;
using static Suite.Tests.Private;
using static Suite.Tests.Dialogs;

namespace Suite.Tests.Connection
{
    /// <summary>
    /// Under Xvfb: the login dialog, the profile manager and the organization selector, each
    /// driven through its own handlers while it is shown modally.
    /// </summary>
    [Collection("Connection")]
    public class LoginDialogTests
    {
        /// <summary>A dialog the profile manager opens over itself (input box, confirmation).</summary>
        private static KeyValuePair<Func<Form, bool>, Action<Form>> OverProfiles(Action<Form> step)
        {
            return new KeyValuePair<Func<Form, bool>, Action<Form>>(form => !(form is ManageProfilesForm), step);
        }

        [Fact]
        public void LoginDialog_ConnectsWithTheSavedProfile_AndSavesTheChangedOneAsANewProfile()
        {
            using (var org = new CrmOrg())
            {
                org.Connect();
                string emptyNameMessage = null;

                InitParameters saved = WhileAnswering(() => LoginFormCRM5.ShowConnectionDialog(true, new InitParameters(org.Profile), false),
                    On<LoginFormCRM5>(login =>
                    {
                        object control = Field<object>(login, "ucConnectionControl1");
                        Assert.Equal(1, Field<ListView>(control, "lvDiscoveredOrgs").SelectedItems.Count);
                        Field<TextBox>(control, "tbUserName").Text = "bob";
                        Click(control, "btnSTDConnect_Click");
                    }),
                    On<ProfileOptions>(options => Click(options, "create_button_Click")),
                    On<FrmSaveProfile>(save =>
                    {
                        Click(save, "btnSave_Click");
                        emptyNameMessage = Field<Label>(save, "lblMessage").Text;
                        Field<TextBox>(save, "txtName").Text = "Sales";
                        Click(save, "btnSave_Click");
                    }));

                try
                {
                    Assert.Equal("Please enter a profile name.", emptyNameMessage);
                    Assert.NotEqual(org.Profile, saved.ActiveProfile);
                    Assert.Equal(saved.ActiveProfile, DPRegistryController.ActiveProfile);
                    var stored = new InitParameters(saved.ActiveProfile);
                    Assert.Equal("Sales", stored.ProfileName);
                    Assert.Equal("bob", stored.UserName);
                    Assert.Equal(org.Name, stored.OrganisationName);

                    // The application's own start: its active profile, which the dialog has just set.
                    ManagedConnection mc = ManagedConnection.GetManagedConnection(eProduct.DocumentsCorePack, eProductType.client);
                    Assert.Equal(saved.ActiveProfile, mc.RegistryRoot);
                    Assert.Equal(CrmOrg.UserId, ((WhoAmIResponse)mc.CrmCommunicator.Execute(new WhoAmIRequest())).UserId);
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKeyTree(saved.ActiveProfile, false);
                    using (var app = Registry.CurrentUser.OpenSubKey(DPRegistryController.ApplicationRegistryRoot, true))
                        app?.DeleteValue(RegKeys.profileKeyName, false);
                }
            }
        }

        [Fact]
        public void LoginDialog_UnchangedPresetProfile_IsReturnedWithoutSavingAnother()
        {
            using (var org = new CrmOrg())
            {
                org.Connect();
                // Saved as the dialog saves profiles: below a new upper-case Guid.
                string profile = new InitParameters(org.Profile).SaveAsNewProfile(DPRegistryController.ProfilesRegistryRoot, "Sales");
                string[] before = Registry.CurrentUser.OpenSubKey(DPRegistryController.ProfilesRegistryRoot).GetSubKeyNames();
                try
                {
                    InitParameters chosen = WhileAnswering(() => LoginFormCRM5.ShowConnectionDialog(true, new InitParameters(profile), false),
                        On<LoginFormCRM5>(login => Click(Field<object>(login, "ucConnectionControl1"), "btnSTDConnect_Click")));

                    Assert.Equal(profile, chosen.ActiveProfile);
                    Assert.DoesNotContain(Registry.CurrentUser.OpenSubKey(DPRegistryController.ProfilesRegistryRoot).GetSubKeyNames().Except(before), name => Guid.TryParse(name, out _));
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKeyTree(profile, false);
                }
            }
        }

        [Fact]
        public void LoginDialog_ChangedProfile_IsUpdatedInPlaceWhenTheUserChoosesUpdate()
        {
            using (var org = new CrmOrg())
            {
                org.Connect();

                InitParameters updated = WhileAnswering(() => LoginFormCRM5.ShowConnectionDialog(true, new InitParameters(org.Profile), false),
                    On<LoginFormCRM5>(login =>
                    {
                        object control = Field<object>(login, "ucConnectionControl1");
                        Field<TextBox>(control, "tbUserName").Text = "bob";
                        Click(control, "btnSTDConnect_Click");
                    }),
                    On<ProfileOptions>(options => Click(options, "update_button_Click")));

                Assert.Equal(org.Profile, updated.ActiveProfile);
                Assert.Equal("bob", new InitParameters(org.Profile).UserName);
            }
        }

        [Fact]
        public void LoginDialog_CancelledBeforeAProfileIsChosen_ReturnsNothing()
        {
            InitParameters chosen = WhileAnswering(() => LoginFormCRM5.ShowConnectionDialog(false),
                // Posted, so that the timer answers the confirmation the click opens.
                On<LoginFormCRM5>(login => login.BeginInvoke((Action)(() => Click(Field<object>(login, "ucConnectionControl1"), "btnSTDCancel_Click")))),
                new KeyValuePair<Func<Form, bool>, Action<Form>>(form => !(form is LoginFormCRM5), confirm => confirm.DialogResult = DialogResult.Yes));

            Assert.Null(chosen);
        }

        [Fact]
        public void LoginDialog_MissingUserName_GetsItsOwnMessage_AndDiscoveryStaysOff()
        {
            using (var login = new LoginFormCRM5(null, false))
            {
                login.Show();
                object control = Field<object>(login, "ucConnectionControl1");
                Field<RadioButton>(control, "rbSTDConnection").Checked = true;
                Field<TextBox>(control, "tbDiscoveryWebService").Text = "http://crm.contoso.local";
                Field<CheckBox>(control, "chkWebServiceIntegratedSecurity").Checked = false;
                var userName = Field<TextBox>(control, "tbUserName");
                var discover = Field<Button>(control, "btnSTDLogin");

                userName.Text = "";
                Assert.Equal("Please ensure to have entered all required information (Discovery Service URL,[Domain] and User Name)", Field<Label>(control, "lblCredentialInfo").Text);
                Assert.False(discover.Enabled);

                userName.Text = "ann";
                Assert.Equal("Server: http://crm.contoso.local / User: ann", Field<Label>(control, "lblCredentialInfo").Text);
                Assert.True(discover.Enabled);
            }
        }

        [Fact]
        public void ManageProfiles_RenamesAndDeletesTheSelectedProfile()
        {
            using (var org = new CrmOrg())
            using (var form = new ManageProfilesForm())
            {
                form.Show();
                var list = Field<ListBox>(form, "profiles_listbox");
                Func<ComboBoxItem> item = () => list.Items.Cast<ComboBoxItem>().Single(i => i.DataValue == org.Name);

                list.SelectedItem = item();
                WhileAnswering(() => { Click(form, "rename_button_Click"); return 0; },
                    OverProfiles(input => { input.Controls.OfType<TextBox>().Single().Text = "Renamed"; input.DialogResult = DialogResult.OK; }));
                Assert.Equal("Renamed", new InitParameters(org.Profile).ProfileName);
                Assert.EndsWith("Renamed", item().DisplayName);

                list.SelectedItem = item();
                WhileAnswering(() => { Field<Button>(form, "delete_button").PerformClick(); return 0; },
                    OverProfiles(confirm => confirm.DialogResult = DialogResult.OK));
                Assert.Null(Registry.CurrentUser.OpenSubKey(org.Profile));
                Assert.DoesNotContain(list.Items.Cast<ComboBoxItem>(), i => i.DataValue == org.Name);

                // A profile saved for the machine, as the License Manager saves them, is deleted from the machine's hive.
                string machine = DPRegistryController.ProfilesRegistryRoot + @"\machine";
                Registry.LocalMachine.CreateSubKey(machine).Close();
                try
                {
                    Call(form, "load_profiles");
                    list.SelectedItem = list.Items.Cast<ComboBoxItem>().Single(i => i.DataValue == "machine");
                    WhileAnswering(() => { Field<Button>(form, "delete_button").PerformClick(); return 0; },
                        OverProfiles(confirm => confirm.DialogResult = DialogResult.OK));
                    Assert.Null(Registry.LocalMachine.OpenSubKey(machine));
                }
                finally
                {
                    Registry.LocalMachine.DeleteSubKeyTree(machine, false);
                }
            }
        }

        [Fact]
        public void TwoStepSignIn_SwitchedOff_SendsNoEarlierUrl()
        {
            using (var control = new ALVORIA.CrmDataProvider.UserControls.ConnectionControlCRM5())
            {
                var handler = new InitParamsExtendedHandler(control);
                // a profile saved with two-step sign-in
                handler.InitializeAdditionalInitData(new InitParameters { UAGADFSUrl = "adfs.contoso.com" });
                Assert.True(handler.cbTwoStepADFS);

                handler.cbTwoStepADFS = false;
                InitParameters asked = Field<ALVORIA.CrmDataProvider.UserControls.ConnectionControlCRM5.InitParametersAditionalInfoRequest>(control, "OnInitParametersAditionalInfoRequest")(new InitParameters { UAGADFSUrl = "adfs.contoso.com" });

                Assert.True(string.IsNullOrEmpty(asked.UAGADFSUrl));
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void ProfileWithoutAProxy_KeepsNoProxyOfAnEarlierProfile_AndItsTwoStepSignIn(string inProxyUrl)
        {
            using (var control = new ALVORIA.CrmDataProvider.UserControls.ConnectionControlCRM5())
            {
                var handler = new InitParamsExtendedHandler(control);
                handler.InitializeAdditionalInitData(new InitParameters { UseWebProxy = true, ProxyURL = "http://proxy.contoso.com:8080" });

                handler.InitializeAdditionalInitData(new InitParameters { ProxyURL = inProxyUrl, UAGADFSUrl = "adfs.contoso.com" });

                Assert.True(handler.cbTwoStepADFS);
                Assert.Equal("", handler.ProxyProtocol + handler.ProxyName);
            }
        }

        [Fact]
        public void SelectOrganization_OkTakesTheChosenOrganization()
        {
            var orgs = new List<OrganizationDetail> { new OrganizationDetail { UniqueName = "sales", FriendlyName = "Sales" }, new OrganizationDetail { UniqueName = "service", FriendlyName = "Service" } };
            bool debugging = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive;
            using (var form = new SelectOrganization(orgs))
            try
            {
                form.Show();
                Assert.Same(orgs[0], form.cbOrganizations.SelectedItem);
                form.cbOrganizations.SelectedIndex = 1;

                Click(form, "btnOk_Click");

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Same(orgs[1], form.SelectedOrganization);
            }
            finally
            {
                // The selector switches debugging on for the whole process.
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive = debugging;
            }
        }
    }
}
