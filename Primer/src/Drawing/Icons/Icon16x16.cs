/*
 * Exposes a fixed set of 16x16 icons embedded in this assembly, each as a read-only static
 * property. Each getter joins a file name onto a dotted folder prefix and passes the resulting
 * manifest resource name, with the executing assembly, to AssemblyInfoMethods.GetEmbeddedIcon. No
 * result is cached, so every property read repeats the lookup and load, and callers that need an
 * icon often may keep the returned object themselves. A public overload lets callers reach icons
 * under another folder of the same assembly, provided the folder path ends with a dot, because the
 * resource name is built by plain string concatenation with no separator added.
 */
using System;
using System.Drawing;
using System.Reflection;
using Primer.Common;

namespace Primer.Drawing.Icons {
	/// <summary>
	/// This static class wraps all the icons stored in the Primer.Drawing.Icons.x16 
	/// folder of this assembly. This means you don't have to use the '.' notation as 
	/// trailing dot in the GetEmbeddedIcon method which is an extended version of the 
	/// one in the AssemblyInfoMethods class in Primer.Common namespace.
	/// 
	/// The folder for all these embedded icons is Primer.Drawing.Icons.x16
	/// </summary>
	public static class Icon16x16 {
		/// <summary>
		/// Prefix put in front of every file name by the private overload; its trailing dot
		/// separates folder from file, so "anchor.ico" becomes
		/// "Primer.Drawing.Icons.x16.anchor.ico". No code in the class assigns the field after its
		/// initializer, so every property below resolves under this same folder.
		/// </summary>
		private static string ICONPATH = "Primer.Drawing.Icons.x16.";
		/// <summary>
		/// Single-argument loader behind every property below; overload resolution picks it because
		/// the public overload needs two arguments. It adds no checks of its own, so whatever
		/// AssemblyInfoMethods.GetEmbeddedIcon does for a name with no matching resource is exactly
		/// what a property read does.
		/// </summary>
		private static Icon GetEmbeddedIcon(string iconFileName) { return AssemblyInfoMethods.GetEmbeddedIcon($"{ICONPATH}{iconFileName}", Assembly.GetExecutingAssembly()); }
		/// <summary>
		/// Same lookup with a caller-chosen folder, still always in the assembly that contains this
		/// class, since Assembly.GetExecutingAssembly does not depend on who the caller is. For
		/// example, iconFileName "network32x32.ico" with iconPath "Primer.Drawing.Icons.x32." forms
		/// "Primer.Drawing.Icons.x32.network32x32.ico", the same name Icon32x32 loads directly. A
		/// null iconPath throws NullReferenceException at the EndsWith call, and iconFileName is
		/// not checked here at all.
		/// </summary>
		public static Icon GetEmbeddedIcon(string iconFileName, string iconPath) {
			// Without this check, passing "Primer.Drawing.Icons.x32" would run folder and file
			// together into "Primer.Drawing.Icons.x32network32x32.ico", a name matching no
			// resource; the check turns that mistake into an ArgumentException before any lookup
			// happens.
			if(!iconPath.EndsWith(".")) { throw new System.ArgumentException("The value of the iconPath parameter must end with a trailing dot."); }
			// Built the same way as the private overload, only with iconPath in place of ICONPATH,
			// so passing ICONPATH's value here yields the same resource as the matching property.
			return AssemblyInfoMethods.GetEmbeddedIcon($"{iconPath}{iconFileName}", Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Each property is a thin wrapper whose only content is the file name literal; adding an
		/// icon means adding an embedded resource whose manifest name starts with ICONPATH and a
		/// line here with its exact file name. Property and file names often differ (Lab reads
		/// "blue_lab.ico", PrinterDoc reads "printer2.ico"), so trace an icon by its literal, not
		/// its property name.
		/// </summary>
		public static Icon Anchor                { get { return GetEmbeddedIcon("anchor.ico"               ); } }
		public static Icon ClosedFolder          { get { return GetEmbeddedIcon("closedfolder.ico"         ); } }
		public static Icon Exit                  { get { return GetEmbeddedIcon("exit.ico"                 ); } }
		public static Icon Excel                 { get { return GetEmbeddedIcon("excel.ico"                ); } }
		public static Icon ExportDoc             { get { return GetEmbeddedIcon("exportdoc.ico"            ); } }
		public static Icon Eye                   { get { return GetEmbeddedIcon("eye.ico"                  ); } }
		/// <summary>
		/// Graph reads "graph.ico", a resource separate from the numbered Graph01 to Graph15
		/// entries further down.
		/// </summary>
		public static Icon Graph                 { get { return GetEmbeddedIcon("graph.ico"                ); } }
		public static Icon OpenFolder            { get { return GetEmbeddedIcon("openfolder.ico"           ); } }
		public static Icon Stop                  { get { return GetEmbeddedIcon("stop.ico"                 ); } }
		public static Icon Warning               { get { return GetEmbeddedIcon("warning.ico"              ); } }
		public static Icon Question              { get { return GetEmbeddedIcon("question.ico"             ); } }
		public static Icon New                   { get { return GetEmbeddedIcon("new.ico"                  ); } }
		public static Icon Save                  { get { return GetEmbeddedIcon("save.ico"                 ); } }
		public static Icon Save_Blue             { get { return GetEmbeddedIcon("save_blue.ico"            ); } }
		public static Icon Delete                { get { return GetEmbeddedIcon("delete.ico"               ); } }
		public static Icon Undo                  { get { return GetEmbeddedIcon("undo.ico"                 ); } }
		public static Icon Copy                  { get { return GetEmbeddedIcon("copy.ico"                 ); } }
		public static Icon Cut                   { get { return GetEmbeddedIcon("cut.ico"                  ); } }
		/// <summary>
		/// Search1, Search2 and Search3 each load their own file; the digit is part of the file
		/// name, not an index into one resource.
		/// </summary>
		public static Icon Search1               { get { return GetEmbeddedIcon("search1.ico"              ); } }
		public static Icon Search2               { get { return GetEmbeddedIcon("search2.ico"              ); } }
		public static Icon Search3               { get { return GetEmbeddedIcon("search3.ico"              ); } }
		/// <summary>
		/// This literal holds a non-ASCII character and must match the resource name character for
		/// character; if the source file's encoding alters that character, the lookup receives a
		/// different name. The property name Help does not appear in the file name, so search for
		/// the literal when tracing it.
		/// </summary>
		public static Icon Help                  { get { return GetEmbeddedIcon("hjälp.ico"                ); } }
		/// <summary>
		/// As with Help above, the property name Note and its file name share no text.
		/// </summary>
		public static Icon Note                  { get { return GetEmbeddedIcon("kommentar.ico"            ); } }
		public static Icon Load                  { get { return GetEmbeddedIcon("load.ico"                 ); } }
		public static Icon Lock                  { get { return GetEmbeddedIcon("lock.ico"                 ); } }
		public static Icon Lab                   { get { return GetEmbeddedIcon("blue_lab.ico"             ); } }
		public static Icon List                  { get { return GetEmbeddedIcon("list.ico"                 ); } }
		/// <summary>
		/// Last is one of several properties (LeftRight, DocBlue, Down, Filter, Up and others)
		/// whose file names carry a blue_ prefix that the property name drops; keep the prefix when
		/// copying such a line.
		/// </summary>
		public static Icon Last                  { get { return GetEmbeddedIcon("blue_last.ico"            ); } }
		public static Icon LeftRight             { get { return GetEmbeddedIcon("blue_left_right.ico"      ); } }
		public static Icon Mail                  { get { return GetEmbeddedIcon("mail.ico"                 ); } }
		public static Icon Open                  { get { return GetEmbeddedIcon("open.ico"                 ); } }
		/// <summary>
		/// ChoicePath loads "pathchoice.ico": the two words appear in the opposite order in the
		/// file name.
		/// </summary>
		public static Icon ChoicePath            { get { return GetEmbeddedIcon("pathchoice.ico"           ); } }
		public static Icon Paste                 { get { return GetEmbeddedIcon("paste.ico"                ); } }
		public static Icon Doc                   { get { return GetEmbeddedIcon("doc.ico"                  ); } }
		public static Icon DocBlue               { get { return GetEmbeddedIcon("blue_doc.ico"             ); } }
		public static Icon Down                  { get { return GetEmbeddedIcon("blue_down.ico"            ); } }
		public static Icon DownBottom            { get { return GetEmbeddedIcon("blue_down_bottom.ico"     ); } }
		public static Icon Globe                 { get { return GetEmbeddedIcon("globe.ico"                ); } }
		public static Icon Recycling             { get { return GetEmbeddedIcon("recycling.ico"            ); } }
		public static Icon Multipledoc           { get { return GetEmbeddedIcon("multipledoc.ico"          ); } }
		public static Icon Network               { get { return GetEmbeddedIcon("network.ico"              ); } }
		public static Icon NetConnected          { get { return GetEmbeddedIcon("netconnected.ico"         ); } }
		public static Icon AdminTool             { get { return GetEmbeddedIcon("admin.ico"                ); } }
		public static Icon UserAccess            { get { return GetEmbeddedIcon("useraccess.ico"           ); } }
		public static Icon ArrowGlobe            { get { return GetEmbeddedIcon("arrowglobe.ico"           ); } }
		public static Icon Table1                { get { return GetEmbeddedIcon("table1.ico"               ); } }
		public static Icon Home                  { get { return GetEmbeddedIcon("home.ico"                 ); } }
		public static Icon Printer               { get { return GetEmbeddedIcon("printer.ico"              ); } }
		public static Icon PrinterDoc            { get { return GetEmbeddedIcon("printer2.ico"             ); } }
		public static Icon Check                 { get { return GetEmbeddedIcon("check.ico"                ); } }
		public static Icon Info                  { get { return GetEmbeddedIcon("info.ico"                 ); } }
		public static Icon Group                 { get { return GetEmbeddedIcon("group.ico"                ); } }
		public static Icon Prohibit              { get { return GetEmbeddedIcon("prohibit.ico"             ); } }
		public static Icon Refresh               { get { return GetEmbeddedIcon("refresh.ico"              ); } }
		public static Icon ShutDown              { get { return GetEmbeddedIcon("shutdown.ico"             ); } }
		public static Icon PieChart              { get { return GetEmbeddedIcon("piechart.ico"             ); } }
		public static Icon SettingsCogwheel      { get { return GetEmbeddedIcon("settingscogwheel.ico"     ); } }
		public static Icon IExplore              { get { return GetEmbeddedIcon("iexplore.ico"             ); } }
		public static Icon Input                 { get { return GetEmbeddedIcon("input.ico"                ); } }
		public static Icon New2Cogwheels         { get { return GetEmbeddedIcon("new2cogwheels.ico"        ); } }
		public static Icon Circuit               { get { return GetEmbeddedIcon("circuit.ico"              ); } }
		public static Icon Share                 { get { return GetEmbeddedIcon("share.ico"                ); } }
		public static Icon FileShare             { get { return GetEmbeddedIcon("fileshare.ico"            ); } }
		public static Icon Filter                { get { return GetEmbeddedIcon("blue_filter.ico"          ); } }
		public static Icon First                 { get { return GetEmbeddedIcon("blue_first.ico"           ); } }
		public static Icon Forward               { get { return GetEmbeddedIcon("blue_forward.ico"         ); } }
		public static Icon Connect               { get { return GetEmbeddedIcon("connect.ico"              ); } }
		public static Icon Tools                 { get { return GetEmbeddedIcon("tools.ico"                ); } }
		public static Icon ToolBox               { get { return GetEmbeddedIcon("toolbox.ico"              ); } }
		public static Icon TopEnd                { get { return GetEmbeddedIcon("blue_top_end.ico"         ); } }
		public static Icon Scanner               { get { return GetEmbeddedIcon("scanner.ico"              ); } }
		public static Icon NewRedCheck           { get { return GetEmbeddedIcon("newredcheck.ico"          ); } }
		public static Icon GreenPlay             { get { return GetEmbeddedIcon("greenplay.ico"            ); } }
		public static Icon Schedule              { get { return GetEmbeddedIcon("schedule.ico"             ); } }
		public static Icon Script                { get { return GetEmbeddedIcon("script.ico"               ); } }
		public static Icon CellPhone             { get { return GetEmbeddedIcon("cellphone.ico"            ); } }
		public static Icon PDA                   { get { return GetEmbeddedIcon("pda.ico"                  ); } }
		public static Icon Fax                   { get { return GetEmbeddedIcon("fax.ico"                  ); } }
		public static Icon TreeGraph             { get { return GetEmbeddedIcon("treegraph.ico"            ); } }
		public static Icon Calc                  { get { return GetEmbeddedIcon("calc.ico"                 ); } }
		public static Icon CSharp                { get { return GetEmbeddedIcon("csharp.ico"               ); } }
		public static Icon Protect               { get { return GetEmbeddedIcon("protect.ico"              ); } }
		public static Icon Diploma               { get { return GetEmbeddedIcon("diploma.ico"              ); } }
		public static Icon Certificate           { get { return GetEmbeddedIcon("certificate.ico"          ); } }
		/// <summary>
		/// This literal starts with a capital letter; the class passes every name through
		/// unchanged, so its case must agree with how the loader matches resource names.
		/// </summary>
		public static Icon Untitled              { get { return GetEmbeddedIcon("Untitled.ico"             ); } }
		public static Icon CMDPrompt             { get { return GetEmbeddedIcon("cmdprompt.ico"            ); } }
		public static Icon Keys                  { get { return GetEmbeddedIcon("keys.ico"                 ); } }
		public static Icon Key                   { get { return GetEmbeddedIcon("key.ico"                  ); } }
		public static Icon Cpu                   { get { return GetEmbeddedIcon("cpu.ico"                  ); } }
		public static Icon Crossed               { get { return GetEmbeddedIcon("blue_crossed.ico"         ); } }
		public static Icon Connected             { get { return GetEmbeddedIcon("connected.ico"            ); } }
		public static Icon GreenPlus             { get { return GetEmbeddedIcon("greenplus.ico"            ); } }
		public static Icon UserInfo              { get { return GetEmbeddedIcon("userinfo.ico"             ); } }
		/// <summary>
		/// WarningOrange and Warning load separate files, so replacing one resource leaves the
		/// other property unaffected.
		/// </summary>
		public static Icon WarningOrange         { get { return GetEmbeddedIcon("warningorange.ico"        ); } }
		public static Icon Disconnected          { get { return GetEmbeddedIcon("disconnected.ico"         ); } }
		public static Icon Windows               { get { return GetEmbeddedIcon("windows.ico"              ); } }
		public static Icon RunGreen              { get { return GetEmbeddedIcon("rungreen.ico"             ); } }
		public static Icon NewWindows            { get { return GetEmbeddedIcon("newwindows.ico"           ); } }
		public static Icon NewSettings           { get { return GetEmbeddedIcon("newsettings.ico"          ); } }
		public static Icon NewSearch             { get { return GetEmbeddedIcon("newsearch.ico"            ); } }
		/// <summary>
		/// NewBlueUp and NewBlueDown load their own files, distinct from Up and Down, which read
		/// "blue_up.ico" and "blue_down.ico".
		/// </summary>
		public static Icon NewBlueUp             { get { return GetEmbeddedIcon("newblueup.ico"            ); } }
		public static Icon NewBlueDown           { get { return GetEmbeddedIcon("newbluedown.ico"          ); } }
		public static Icon Up                    { get { return GetEmbeddedIcon("blue_up.ico"              ); } }
		public static Icon UpDown                { get { return GetEmbeddedIcon("blue_up_down.ico"         ); } }
		public static Icon Update                { get { return GetEmbeddedIcon("blue_update.ico"          ); } }
		public static Icon Upload                { get { return GetEmbeddedIcon("blue_upload.ico"          ); } }
		public static Icon User                  { get { return GetEmbeddedIcon("user.ico"                 ); } }
		public static Icon GroupKey              { get { return GetEmbeddedIcon("groupkey.ico"             ); } }
		public static Icon Sun                   { get { return GetEmbeddedIcon("sun.ico"                  ); } }
		public static Icon Sum                   { get { return GetEmbeddedIcon("blue_sum.ico"             ); } }
		public static Icon Rain                  { get { return GetEmbeddedIcon("rain.ico"                 ); } }
		/// <summary>
		/// Report loads "report2.ico"; the class has no property for a plain "report.ico".
		/// </summary>
		public static Icon Report                { get { return GetEmbeddedIcon("report2.ico"              ); } }
		public static Icon Snowflake             { get { return GetEmbeddedIcon("snowflake.ico"            ); } }
		public static Icon Cloud                 { get { return GetEmbeddedIcon("cloud.ico"                ); } }
		public static Icon Clock                 { get { return GetEmbeddedIcon("clock.ico"                ); } }
		public static Icon HandShake             { get { return GetEmbeddedIcon("handshake.ico"            ); } }
		public static Icon Setup                 { get { return GetEmbeddedIcon("setup.ico"                ); } }
		public static Icon Magnet                { get { return GetEmbeddedIcon("magnet.ico"               ); } }
		public static Icon Map                   { get { return GetEmbeddedIcon("map.ico"                  ); } }
		public static Icon BarCode               { get { return GetEmbeddedIcon("barcode.ico"              ); } }
		public static Icon Back                  { get { return GetEmbeddedIcon("blue_back.ico"            ); } }
		public static Icon Bridge                { get { return GetEmbeddedIcon("bridge.ico"               ); } }
		public static Icon Buy                   { get { return GetEmbeddedIcon("buy.ico"                  ); } }
		public static Icon BuyCart               { get { return GetEmbeddedIcon("buy_cart.ico"             ); } }
		public static Icon LogBook               { get { return GetEmbeddedIcon("logbook.ico"              ); } }
		public static Icon GasPump               { get { return GetEmbeddedIcon("gaspump.ico"              ); } }
		public static Icon Lightning             { get { return GetEmbeddedIcon("lightning.ico"            ); } }
		public static Icon AddIn                 { get { return GetEmbeddedIcon("addin.ico"                ); } }
		public static Icon AddInOffice           { get { return GetEmbeddedIcon("addinoffice.ico"          ); } }
		public static Icon TrafficLightYellow    { get { return GetEmbeddedIcon("trafficlightyellow.ico"   ); } }
		public static Icon TrackBack             { get { return GetEmbeddedIcon("blue_trackback.ico"       ); } }
		public static Icon TrafficLightGreen     { get { return GetEmbeddedIcon("trafficlightgreen.ico"    ); } }
		public static Icon TrafficLightRed       { get { return GetEmbeddedIcon("trafficlightred.ico"      ); } }
		public static Icon PoolObjects           { get { return GetEmbeddedIcon("poolobjects.ico"          ); } }
		public static Icon Rulers                { get { return GetEmbeddedIcon("rulers.ico"               ); } }
		/// <summary>
		/// Graph01 through Graph15 map one-to-one onto two-digit file names; the leading zero in
		/// each literal is required, since "graph1.ico" would be a different resource name.
		/// </summary>
		public static Icon Graph01               { get { return GetEmbeddedIcon("graph01.ico"              ); } }
		public static Icon Graph02               { get { return GetEmbeddedIcon("graph02.ico"              ); } }
		public static Icon Graph03               { get { return GetEmbeddedIcon("graph03.ico"              ); } }
		public static Icon Graph04               { get { return GetEmbeddedIcon("graph04.ico"              ); } }
		public static Icon Graph05               { get { return GetEmbeddedIcon("graph05.ico"              ); } }
		public static Icon Graph06               { get { return GetEmbeddedIcon("graph06.ico"              ); } }
		public static Icon Graph07               { get { return GetEmbeddedIcon("graph07.ico"              ); } }
		public static Icon Graph08               { get { return GetEmbeddedIcon("graph08.ico"              ); } }
		public static Icon Graph09               { get { return GetEmbeddedIcon("graph09.ico"              ); } }
		public static Icon Graph10               { get { return GetEmbeddedIcon("graph10.ico"              ); } }
		public static Icon Graph11               { get { return GetEmbeddedIcon("graph11.ico"              ); } }
		public static Icon Graph12               { get { return GetEmbeddedIcon("graph12.ico"              ); } }
		public static Icon Graph13               { get { return GetEmbeddedIcon("graph13.ico"              ); } }
		public static Icon Graph14               { get { return GetEmbeddedIcon("graph14.ico"              ); } }
		public static Icon Graph15               { get { return GetEmbeddedIcon("graph15.ico"              ); } }		
		public static Icon Desktop               { get { return GetEmbeddedIcon("desktop.ico"					); } }
		/// <summary>
		/// Here the extension is upper case too, unlike every other literal in the class, which
		/// ends in lower-case ".ico"; like Untitled above, the name reaches the loader exactly as
		/// written.
		/// </summary>
		public static Icon WSS                   { get { return GetEmbeddedIcon("WSS.ICO"                     ); } }
		public static Icon Wrench				 { get { return GetEmbeddedIcon("wrench.ico"				  ); } }
	}
}
