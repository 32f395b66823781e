using System.Configuration;

namespace TPMSConfigUtility.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Mono saves a setting that was not changed as empty, which loads back as nothing, so
        /// each one is set to its own value first.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            base.Save();
        }
    }
}
