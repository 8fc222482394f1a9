// Stand-in for Visual Studio, the add-in's host, which can't run here: not rebuilt. EnvDTE's and
// CommandBars' interfaces come from NuGet; RealProxy serves the members that Connect calls from the
// small model below and throws NotImplementedException for the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;
using Extensibility;

namespace VisualStudio {
    // Routes a call on an interface to the model's member of the same name (get_X for a property).
    public class Fake : RealProxy, IRemotingTypeInfo {
        private readonly object model;

        private Fake(object model) : base(typeof(MarshalByRefObject)) {
            this.model = model;
        }

        public static object Wrap(object value) {
            return value is Model ? new Fake(value).GetTransparentProxy() : value;
        }

        public override IMessage Invoke(IMessage message) {
            IMethodCallMessage call = (IMethodCallMessage) message;
            MethodInfo method = model.GetType().GetMethod(call.MethodName);
            if (method == null) {
                return new ReturnMessage(new NotImplementedException(call.MethodBase.DeclaringType.Name + "." + call.MethodName), call);
            }
            object[] args = call.Args.Select(arg => RemotingServices.IsTransparentProxy(arg) ? ((Fake) RemotingServices.GetRealProxy(arg)).model : arg).ToArray();
            object result = method.Invoke(model, args);
            return new ReturnMessage(Wrap(result), args, args.Length, call.LogicalCallContext, call);
        }

        // The model answers for every interface that the caller casts it to.
        public bool CanCastTo(Type type, object o) {
            return true;
        }

        public string TypeName { get; set; }
    }

    public class Model {
        public string Name { get; set; }
    }

    // A collection as COM serves it: enumerated, or indexed from 1 or by name.
    public class Items<T> : Model where T : Model {
        public readonly List<T> List = new List<T>();

        public int Count => List.Count;

        public T get_Item(object index) => index is int ? List[(int) index - 1] : List.Find(item => item.Name == (string) index);

        public T Item(object index) => get_Item(index);

        public IEnumerator GetEnumerator() => List.Select(Fake.Wrap).GetEnumerator();
    }

    public class Bar : Items<Entry> {
        public Bar Controls => this;

        public Bar(string name, params string[] captions) {
            Name = name;
            foreach (string caption in captions) {
                List.Add(new Entry { Name = caption, Owner = this });
            }
        }
    }

    public class Entry : Model {
        public Bar Owner { get; set; }

        public Bar CommandBar { get; set; }

        public string Caption => Name;

        public void Delete(object temporary) => Owner.List.Remove(this);
    }

    public class Command : Model {
        public string ButtonText;

        // Past the end of the bar the control goes at the end.
        public Entry AddControl(object owner, int position) {
            Bar bar = (Bar) owner;
            Entry control = new Entry { Name = ButtonText, Owner = bar };
            bar.List.Insert(Math.Min(position - 1, bar.Count), control);
            return control;
        }
    }

    public class CommandList : Items<Command> {
        public Command AddNamedCommand2(Model addIn, string name, string buttonText, string tooltip, bool msoButton, object bitmap,
                ref object[] contextGuids, int status, int style, vsCommandControlType type) {
            Command command = new Command { Name = addIn.Name + "." + name, ButtonText = buttonText };
            List.Add(command);
            return command;
        }
    }

    // The open document; its selection is an RTF file, as the editor's Copy writes it.
    public class Document : Model {
        public string Rtf;

        public int Line { get; set; } = 1;

        public int TabSize { get; set; } = 4;

        public Document Selection => this;

        public Document TopPoint => this;

        public bool IsEmpty => Rtf.Length == 0;

        public void Copy() => Clipboard.SetText(Rtf, TextDataFormat.Rtf);
    }

    public class Property : Model {
        public object Value { get; set; }

        public object Object { get; set; }
    }

    public class Colorable : Model {
        public uint Foreground { get; set; }

        public uint Background { get; set; }

        public bool Bold { get; set; }
    }

    // The DTE: command bars named and captioned in the language of LocaleID, commands, the open
    // document and the text editor's fonts and colours.
    public class Studio : Model {
        public int LocaleID { get; }

        public CommandList Commands { get; } = new CommandList();

        public Items<Bar> CommandBars { get; } = new Items<Bar>();

        public Document ActiveDocument { get; set; }

        private readonly Items<Property> fonts = new Items<Property>();

        // The add-in's instance: its ProgID, the class that its registration file names.
        private Model addIn;

        public Studio(int localeId = 1033, string tools = "Tools", string edit = "Edit") {
            LocaleID = localeId;
            Bar toolsBar = new Bar("Tools");
            CommandBars.List.AddRange(new[] { new Bar("MenuBar", tools), toolsBar, new Bar(edit, "Cu&t", "&Copy", "&Paste"), new Bar("Code Window", "Cu&t", "&Copy", "&Paste") });
            CommandBars.List[0].List[0].CommandBar = toolsBar;
            Items<Colorable> colors = new Items<Colorable>();
            colors.List.Add(new Colorable { Name = "Plain Text", Foreground = 0x000000, Background = 0xffffff });
            colors.List.Add(new Colorable { Name = "Line Numbers", Foreground = 0xaf912b, Background = 0xffffff });
            fonts.List.AddRange(new[] { new Property { Name = "FontFamily", Value = "Consolas" }, new Property { Name = "FontSize", Value = (short) 10 }, new Property { Name = "FontsAndColorsItems", Object = colors } });
        }

        public Items<Property> get_Properties(string category, string page) => fonts;

        // Reads the registration file in the folder as Visual Studio does, creates the class that
        // it names and runs its UISetup pass.
        public IDTCommandTarget Load(string folder) {
            XDocument file = XDocument.Load(Directory.GetFiles(folder, "*.AddIn")[0]);
            Func<string, string> field = name => file.Descendants().First(e => e.Name.LocalName == name).Value;
            object connect = Assembly.LoadFrom(Path.Combine(folder, field("Assembly"))).CreateInstance(field("FullClassName"));
            addIn = new Model { Name = field("FullClassName") };
            Setup(connect);
            return (IDTCommandTarget) connect;
        }

        public void Setup(object connect) {
            Array custom = new object[0];
            ((IDTExtensibility2) connect).OnConnection(Fake.Wrap(this), ext_ConnectMode.ext_cm_UISetup, Fake.Wrap(addIn), ref custom);
        }

        // Asks for the command's state, and runs it when enabled, as a click does.
        public vsCommandStatus Click(IDTCommandTarget target, string command) {
            vsCommandStatus status = 0;
            object text = null, varIn = null, varOut = null;
            bool handled = false;
            target.QueryStatus(command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Console.WriteLine(command + ": " + string.Join(", ", Enum.GetValues(typeof(vsCommandStatus)).Cast<vsCommandStatus>().Where(flag => flag != 0 && (status & flag) == flag)));
            if ((status & vsCommandStatus.vsCommandStatusEnabled) != 0) {
                target.Exec(command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
            }
            return status;
        }

        // Usage: VisualStudio.exe [code.rtf [first line]] [command ...]
        [STAThread]
        public static void Main(string[] args) {
            Studio studio = new Studio();
            foreach (string arg in args.Where(File.Exists)) {
                studio.ActiveDocument = new Document { Rtf = File.ReadAllText(arg) };
            }
            foreach (string arg in args.Where(arg => arg.All(char.IsDigit))) {
                studio.ActiveDocument.Line = int.Parse(arg);
            }
            IDTCommandTarget connect = studio.Load(AppDomain.CurrentDomain.BaseDirectory);
            foreach (Bar bar in studio.CommandBars.List) {
                Console.WriteLine(bar.Name + ": " + string.Join(" | ", bar.List.Select(control => control.Caption)));
            }
            foreach (string command in args.Where(arg => !File.Exists(arg) && !arg.All(char.IsDigit))) {
                studio.Click(connect, command);
            }
        }
    }
}
