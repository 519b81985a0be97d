// Stand-in for Windows' WMI (System.Management), which Mono does not implement. It holds only what
// MelneNo calls and answers "SELECT * FROM <class>" from an XML file of instances: one element per
// instance, named after its class, with its properties as attributes. The file is the one that
// MELNENO_WMI names, else wmi.xml beside the program.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementScope
    {
        public ManagementScope(string path) { }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class ManagementObject
    {
        private readonly XElement instance;

        internal ManagementObject(XElement instance)
        {
            this.instance = instance;
        }

        public object this[string propertyName] => instance.Attribute(propertyName)?.Value;
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        public IEnumerable<ManagementObject> Get()
        {
            Match m = Regex.Match(query.QueryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new ArgumentException("Invalid query");
            }
            string file = Environment.GetEnvironmentVariable("MELNENO_WMI");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi.xml");
            }
            return XDocument.Load(file).Root.Elements()
                .Where(e => string.Equals(e.Name.LocalName, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                .Select(e => new ManagementObject(e)).ToList();
        }
    }
}
