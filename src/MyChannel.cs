/*
 * Defines a custom agsXMPP XML element named MyChannel in the Belretra:MyChannel namespace, which
 * carries a fixed set of string fields as child elements. Each property is a thin wrapper. Its
 * getter reads the text of the child element that has the property's name through GetTag, and its
 * setter writes it through SetTag. The element's child nodes are therefore the only state, and no
 * value is parsed, checked or converted. Callers build the object with the constructor, then fill
 * or read it through the properties as plain text.
 */
using agsXMPP.Xml.Dom;
namespace JalbeVel
{
    /// <summary>
    /// Inheriting from Element lets this object be nested in other elements and written out as XML
    /// like any other agsXMPP node.
    /// </summary>
    public class MyChannel:Element
    {
        public MyChannel()
        {
            // Tag name and namespace together identify the element. Code that builds or matches
            // MyChannel elements elsewhere has to use these exact values.
            base.TagName="MyChannel";
            base.Namespace="Belretra:MyChannel";
        }
        /// <summary>
        /// Each property's string argument is the child tag name, matched exactly and including its
        /// lower-case first letter. Changing that string changes the XML produced and breaks
        /// reading of elements written with the old name.
        /// </summary>
        public string userName
        {
            get {return base.GetTag("userName");}
            set {base.SetTag("userName", value);}
        }
        /// <summary>
        /// Held as text like every other field. Any flag meaning, such as "true", is left to
        /// callers, because nothing here converts it to a boolean.
        /// </summary>
        public string hasReply
        {
            get {return base.GetTag("hasReply");}
            set {base.SetTag("hasReply", value);}
        }
        /// <summary>
        /// Also free text. The class does not restrict which type values are allowed, so checking
        /// them falls to whoever reads the element.
        /// </summary>
        public string myType
        {
            get {return base.GetTag("myType");}
            set {base.SetTag("myType", value);}
        }
        /// <summary>
        /// param1 to param30 are identical pass-throughs to child tags of the same names. The class
        /// enforces no order or count, so any subset may be set. A field that is never set is
        /// simply absent as a child element.
        /// </summary>
        public string param1
        {
            get { return base.GetTag("param1"); }
            set { base.SetTag("param1", value); }
        }
        public string param2
        {
            get { return base.GetTag("param2"); }
            set { base.SetTag("param2", value); }
        }
        public string param3
        {
            get { return base.GetTag("param3"); }
            set { base.SetTag("param3", value); }
        }
        public string param4
        {
            get { return base.GetTag("param4"); }
            set { base.SetTag("param4", value); }
        }
        public string param5
        {
            get { return base.GetTag("param5"); }
            set { base.SetTag("param5", value); }
        }
        public string param6
        {
            get { return base.GetTag("param6"); }
            set { base.SetTag("param6", value); }
        }
        public string param7
        {
            get { return base.GetTag("param7"); }
            set { base.SetTag("param7", value); }
        }
        public string param8
        {
            get { return base.GetTag("param8"); }
            set { base.SetTag("param8", value); }
        }
        public string param9
        {
            get { return base.GetTag("param9"); }
            set { base.SetTag("param9", value); }
        }
        public string param10
        {
            get { return base.GetTag("param10"); }
            set { base.SetTag("param10", value); }
        }
        public string param11
        {
            get { return base.GetTag("param11"); }
            set { base.SetTag("param11", value); }
        }
        public string param12
        {
            get { return base.GetTag("param12"); }
            set { base.SetTag("param12", value); }
        }
        public string param13
        {
            get { return base.GetTag("param13"); }
            set { base.SetTag("param13", value); }
        }
        public string param14
        {
            get { return base.GetTag("param14"); }
            set { base.SetTag("param14", value); }
        }
        public string param15
        {
            get { return base.GetTag("param15"); }
            set { base.SetTag("param15", value); }
        }
        public string param16
        {
            get { return base.GetTag("param16"); }
            set { base.SetTag("param16", value); }
        }
        public string param17
        {
            get { return base.GetTag("param17"); }
            set { base.SetTag("param17", value); }
        }
        public string param18
        {
            get { return base.GetTag("param18"); }
            set { base.SetTag("param18", value); }
        }
        public string param19
        {
            get { return base.GetTag("param19"); }
            set { base.SetTag("param19", value); }
        }
        public string param20
        {
            get { return base.GetTag("param20"); }
            set { base.SetTag("param20", value); }
        }
        public string param21
        {
            get { return base.GetTag("param21"); }
            set { base.SetTag("param21", value); }
        }
        public string param22
        {
            get { return base.GetTag("param22"); }
            set { base.SetTag("param22", value); }
        }
        public string param23
        {
            get { return base.GetTag("param23"); }
            set { base.SetTag("param23", value); }
        }
        public string param24
        {
            get { return base.GetTag("param24"); }
            set { base.SetTag("param24", value); }
        }
        public string param25
        {
            get { return base.GetTag("param25"); }
            set { base.SetTag("param25", value); }
        }
        public string param26
        {
            get { return base.GetTag("param26"); }
            set { base.SetTag("param26", value); }
        }
        public string param27
        {
            get { return base.GetTag("param27"); }
            set { base.SetTag("param27", value); }
        }
        public string param28
        {
            get { return base.GetTag("param28"); }
            set { base.SetTag("param28", value); }
        }
        public string param29
        {
            get { return base.GetTag("param29"); }
            set { base.SetTag("param29", value); }
        }
        /// <summary>
        /// Last of the fixed fields. Adding more means writing another property with its own tag
        /// name, since no loop or index maps numbers to tags.
        /// </summary>
        public string param30
        {
            get { return base.GetTag("param30"); }
            set { base.SetTag("param30", value); }
        }

    }
}
