namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// A combo box entry of SqlServerSelect: the shown text and the object kept with it.
    /// </summary>
    internal class cboListItem
    {
        public cboListItem(string inText, object inTag)
        {
            Text = inText;
            Tag = inTag;
        }

        public string Text { get; private set; }

        public object Tag { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
