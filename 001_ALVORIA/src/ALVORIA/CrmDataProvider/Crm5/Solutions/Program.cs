namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    /// <summary>
    /// Settings of the solution export: exports of a CRM version below 7 are written with this
    /// manifest version.
    /// </summary>
    public static class Program
    {
        public static string crmExportVersion = "5.0.0.0";
    }
}
