/*
 * Base for the template classes. It gives them an event logger created lazily on first access and
 * named after ServiceName, or "TemplateManagement" when that is null or empty.
 */
using AutoMergeService.Helper;

namespace TemplateImportExport
{
    public class TemplateManagementBase
    {
        private EventLogger _logger;

        public EventLogger Logger
        {
            get {
                if (this._logger == null)
                {
                    if (string.IsNullOrEmpty(this.ServiceName))
                    {
                        this._logger = new EventLogger("TemplateManagement");
                    }
                    else
                    {
                        this._logger = new EventLogger(this.ServiceName);
                    }
                }
                return this._logger;
            }
            set { this._logger = value; }
        }

        private string _serviceName;
        public string ServiceName
        {
            get { return _serviceName; }
            // Clearing the logger makes the next Logger read recreate it under the new name.
            set { _serviceName = value; Logger = null; }
        }
    }
}
