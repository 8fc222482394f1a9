/*
 * Holds the program's per-user options as typed properties over the settings store of
 * ApplicationSettingsBase, all reached through the one shared instance in Default. Each property
 * reads and writes one named entry through the base indexer. When a user has no stored value, the
 * text in the property's DefaultSettingValue attribute is converted to the property's type and
 * used instead. Values set here stay in memory until Save on the base class writes them to the
 * user's configuration, so callers that change options and want them kept must save afterwards.
 */
using System.Configuration;
using System.ComponentModel;
namespace BlogMyCode
{
	[System.Runtime.CompilerServices.CompilerGenerated(), System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
	internal sealed class Settings : System.Configuration.ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so that reads and writes from several threads go through
		/// one locked object; a Settings built elsewhere with new would be a separate,
		/// unsynchronized copy whose changes Default does not see.
		/// </summary>
		private static Settings defaultInstance = (Settings)System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());
		public Settings()
		{
		}
		private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e)
		{
		}
		private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
		{
		}
		/// <summary>
		/// Callers should go through this property so that every part of the program reads and
		/// changes the same values.
		/// </summary>
		public static Settings Default {
			get { return defaultInstance; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool NumberLines {
			// The indexer returns object, so the value is unboxed to bool; the key string must
			// match the property name, because the base class finds the entry by that name.
			get { return ((bool)(this["NumberLines"])); }
			set { this["NumberLines"] = value; }
		}
		
		/// <summary>
		/// The default text "1" is parsed to the integer 1 when this user has no stored value.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("1")]
		public int NumberLinesFrom {
			get { return ((int)(this["NumberLinesFrom"])); }
			set { this["NumberLinesFrom"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool WrapWords {
			get { return ((bool)(this["WrapWords"])); }
			set { this["WrapWords"] = value; }
		}
		
		/// <summary>
		/// EmbedStyles, RemoveIndentation and ShowDescForm are the three flags here that default to
		/// true; the other seven bool settings start false.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool EmbedStyles {
			get { return ((bool)(this["EmbedStyles"])); }
			set { this["EmbedStyles"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool StripLineBreaks {
			get { return ((bool)(this["StripLineBreaks"])); }
			set { this["StripLineBreaks"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool RemoveIndentation {
			get { return ((bool)(this["RemoveIndentation"])); }
			set { this["RemoveIndentation"] = value; }
		}
		
		/// <summary>
		/// The default text "4" becomes the int 4, and a stored value replaces it only for the
		/// current user, since the setting is user-scoped.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("4")]
		public int TabSize {
			get { return ((int)(this["TabSize"])); }
			set { this["TabSize"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool OverrideTabSize {
			get { return ((bool)(this["OverrideTabSize"])); }
			set { this["OverrideTabSize"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool OverrideFontList {
			get { return ((bool)(this["OverrideFontList"])); }
			set { this["OverrideFontList"] = value; }
		}
		
		/// <summary>
		/// The whole font list is one string, returned exactly as stored; nothing here splits it
		/// into separate font names.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("Courier New")]
		public string FontList {
			get { return ((string)(this["FontList"])); }
			set { this["FontList"] = value; }
		}
		
		/// <summary>
		/// With no stored value this returns the int 10, parsed from the attribute text.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("10")]
		public int FontSize {
			get { return ((int)(this["FontSize"])); }
			set { this["FontSize"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool IncludeRtf {
			get { return ((bool)(this["IncludeRtf"])); }
			set { this["IncludeRtf"] = value; }
		}
		
		/// <summary>
		/// FileStyle, LineStyle and BlockStyle are plain strings returned exactly as stored, with
		/// no checking or parsing in this class.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("")]
		public string FileStyle {
			get { return ((string)(this["FileStyle"])); }
			set { this["FileStyle"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("")]
		public string LineStyle {
			get { return ((string)(this["LineStyle"])); }
			set { this["LineStyle"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("")]
		public string BlockStyle {
			get { return ((string)(this["BlockStyle"])); }
			set { this["BlockStyle"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ShowDescForm {
			get { return ((bool)(this["ShowDescForm"])); }
			set { this["ShowDescForm"] = value; }
		}
		
		[global::System.Configuration.UserScopedSettingAttribute(), System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool SaveClipboard {
			// Getter and setter share one key, so renaming this property without changing the
			// string would make the base class fail to find the entry.
			get { return ((bool)(this["SaveClipboard"])); }
			set { this["SaveClipboard"] = value; }
		}
	}
}
