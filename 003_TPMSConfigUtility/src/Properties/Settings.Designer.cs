namespace TPMSConfigUtility.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color FL_BackColor {
            get {
                return ((global::System.Drawing.Color)(this["FL_BackColor"]));
            }
            set {
                this["FL_BackColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lime")]
        public global::System.Drawing.Color FL_ForeColor {
            get {
                return ((global::System.Drawing.Color)(this["FL_ForeColor"]));
            }
            set {
                this["FL_ForeColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public global::System.UInt32 FL_Format {
            get {
                return ((global::System.UInt32)(this["FL_Format"]));
            }
            set {
                this["FL_Format"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public global::System.Boolean FL_GridLines {
            get {
                return ((global::System.Boolean)(this["FL_GridLines"]));
            }
            set {
                this["FL_GridLines"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color FR_BackColor {
            get {
                return ((global::System.Drawing.Color)(this["FR_BackColor"]));
            }
            set {
                this["FR_BackColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lime")]
        public global::System.Drawing.Color FR_ForeColor {
            get {
                return ((global::System.Drawing.Color)(this["FR_ForeColor"]));
            }
            set {
                this["FR_ForeColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public global::System.UInt32 FR_Format {
            get {
                return ((global::System.UInt32)(this["FR_Format"]));
            }
            set {
                this["FR_Format"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public global::System.Boolean FR_GridLines {
            get {
                return ((global::System.Boolean)(this["FR_GridLines"]));
            }
            set {
                this["FR_GridLines"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color RL_BackColor {
            get {
                return ((global::System.Drawing.Color)(this["RL_BackColor"]));
            }
            set {
                this["RL_BackColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lime")]
        public global::System.Drawing.Color RL_ForeColor {
            get {
                return ((global::System.Drawing.Color)(this["RL_ForeColor"]));
            }
            set {
                this["RL_ForeColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public global::System.UInt32 RL_Format {
            get {
                return ((global::System.UInt32)(this["RL_Format"]));
            }
            set {
                this["RL_Format"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public global::System.Boolean RL_GridLines {
            get {
                return ((global::System.Boolean)(this["RL_GridLines"]));
            }
            set {
                this["RL_GridLines"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color RR_BackColor {
            get {
                return ((global::System.Drawing.Color)(this["RR_BackColor"]));
            }
            set {
                this["RR_BackColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lime")]
        public global::System.Drawing.Color RR_ForeColor {
            get {
                return ((global::System.Drawing.Color)(this["RR_ForeColor"]));
            }
            set {
                this["RR_ForeColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public global::System.UInt32 RR_Format {
            get {
                return ((global::System.UInt32)(this["RR_Format"]));
            }
            set {
                this["RR_Format"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public global::System.Boolean RR_GridLines {
            get {
                return ((global::System.Boolean)(this["RR_GridLines"]));
            }
            set {
                this["RR_GridLines"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("640, 480")]
        public global::System.Drawing.Size MonitorFormSize {
            get {
                return ((global::System.Drawing.Size)(this["MonitorFormSize"]));
            }
            set {
                this["MonitorFormSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point MonitorForm_Location {
            get {
                return ((global::System.Drawing.Point)(this["MonitorForm_Location"]));
            }
            set {
                this["MonitorForm_Location"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.String ImportFolder {
            get {
                return ((global::System.String)(this["ImportFolder"]));
            }
            set {
                this["ImportFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.String ExportFolder {
            get {
                return ((global::System.String)(this["ExportFolder"]));
            }
            set {
                this["ExportFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public global::System.String PortName {
            get {
                return ((global::System.String)(this["PortName"]));
            }
            set {
                this["PortName"] = value;
            }
        }
    }
}
