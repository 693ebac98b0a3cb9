namespace TELRAVIK.Wia.Toolbox
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// Class to retrieve XML attribute and element values.
    /// </summary>
    public class MetaXmlReader
    {
        /// <summary>
        /// XML document.
        /// </summary>
        private readonly XmlDocument xmlDocument;

        /// <summary>
        /// Namespace manager.
        /// </summary>
        private XmlNamespaceManager namespaceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaXmlReader"/> class.
        /// </summary>
        /// <param name="xmlFileFullPath">XML file full path.</param>
        /// <param name="defaultNamespacePrefix">Default namespace prefix.</param>
        /// <exception cref="System.ArgumentException">
        /// Getting XML from file or putting it into DOM.
        /// or
        /// XML file has a default namespace. You must specify a default namespace prefix.
        /// or
        /// XML file does not have a default namespace. You must not specify a default namespace prefix.
        /// </exception>
        public MetaXmlReader(string xmlFileFullPath, string defaultNamespacePrefix = null)
        {
            this.xmlDocument = new XmlDocument();

            // 1. Put XML file into DOM.
            try
            {
                this.xmlDocument.Load(xmlFileFullPath);
                // The namespace manager shares the document's name table, so prefixes resolve
                // against the same atomized names.
                this.namespaceManager = new XmlNamespaceManager(this.xmlDocument.NameTable);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                        "Invalid path to XML file or there was a problem loading the file in general or as an XML document.",
                        "xmlFileFullPath",
                        ex);
            }

            // 2. Extract Namespaces and ask for the default namespace prefix if necessary
            XPathNavigator nav = this.xmlDocument.CreateNavigator();

            // Move to the root element.
            nav.MoveToFollowing(XPathNodeType.Element);

            bool defaultPrefixWasAdded = false;

            // Add namespaces of the root element, and all its ancestors, to the namespace manager.
            foreach (var ns in nav.GetNamespacesInScope(XmlNamespaceScope.All))
            {
                string prefix = ns.Key;
                string namespaceUri = ns.Value;

                // If the XMl file has a default namespace, and we have no prefix for it, we can't handle this.  Ask the caller to specify
                // a prefix for us to use.
                // More: http://msdn.microsoft.com/en-us/library/system.xml.xpath.xpathnavigator.getnamespacesinscope.aspx#Y301
                if (string.IsNullOrEmpty(prefix))
                {
                    if (string.IsNullOrEmpty(defaultNamespacePrefix))
                    {
                        throw new ArgumentException(
                                "This file has a default namespace. You must specify a default namespace prefix.",
                                "defaultNamespacePrefix");
                    }

                    // The caller's prefix stands in for the empty default prefix, because XPath
                    // cannot address a default namespace without a prefix.
                    prefix = defaultNamespacePrefix;
                    defaultPrefixWasAdded = true;
                }
                
                try
                {
                    // Attempt to add this namespace.
                    this.namespaceManager.AddNamespace(prefix, namespaceUri);
                }
                catch (ArgumentException)
                {
                    // Throws an argument exception if the namespace already exists, but this is expected behavior because
                    // we start at the root element and work our way down, setting default namespace prefixes as necessary.
                    // This also means that we may not even come across the 'defaultNamespacePrefix' in the XML (if it's never used).
                }
            }

            // Don't allow a default namespace prefix if the target XML does not have a default namespace.
            if (!defaultPrefixWasAdded && !string.IsNullOrEmpty(defaultNamespacePrefix))
            {
                throw new ArgumentException(
                        "This file does not have a default namespace. You must not specify a default namespace prefix.",
                        "defaultNamespacePrefix");
            }
        }

        /// <summary>
        /// Gets the inner text from an XML path.
        /// </summary>
        /// <param name="xmlPath">XML path.</param>
        /// <returns>
        /// The InnerText property of the first XML node matching the xpath, or an empty string on failure.
        /// </returns>
        /// <exception cref="System.InvalidCastException">
        /// The expression evaluates to a node-set, and the type of the node is not compatible with the method return type.
        /// </exception>
        public string GetInnerText(string xmlPath)
        {
            var retVal = string.Empty;

            try
            {
                // Namespace errors, such as an undeclared prefix, are XPathExceptions and are
                // caught below. Other exceptions propagate.
                var node = this.xmlDocument.SelectSingleNode(xmlPath, this.namespaceManager);

                if (node != null)
                {
                    retVal = node.InnerText;
                }
            }
            catch (XPathException)
            {
                // Invalid xpath; return an empty string.
            }

            return retVal;
        }

        /// <summary>
        /// Gets the multiple values of the InnerText property from an xpath as a list of strings.
        /// </summary>
        /// <param name="xmlPath">Xml path.</param>
        /// <returns>A list of the InnerText property of each XML node matching the xpath, or an empty list on failure.</returns>
        public IList<string> GetMultipleInnerText(string xmlPath)
        {
            try
            {
                return this.xmlDocument
                    .SelectNodes(xmlPath, this.namespaceManager)
                    .Cast<XmlNode>()
                    .Select(node => node.InnerText)
                    .ToList();
            }
            catch (XPathException)
            {
                // Only XPathException is caught. Other failures still throw to the caller.
                return new List<string>(0);
            }
        }

        /// <summary>
        /// Gets a multiple list of strings which consist of the InnerText, followed by a specified attribute.
        /// </summary>
        /// <param name="xmlPath">XML path.</param>
        /// <param name="attribute">Name of the attribute that the InnerText comes before.</param>
        /// <returns>
        /// A list of nodes matching the xpath for which the specified attribute exists, or an empty list on failure.
        /// Each item is a list containing first, the value of the attribute, then the value of its InnerText.
        /// </returns>
        public IList<Tuple<string, string>> GetMultipleInnerTextAndAttribute(string xmlPath, string attribute)
        {
            try 
            { 
                return this.xmlDocument
                    .SelectNodes(xmlPath, this.namespaceManager)
                    .Cast<XmlNode>()
                    .Where(node => node.Attributes != null && node.Attributes[attribute] != null)
                    .Select(node => Tuple.Create(node.Attributes[attribute].Value, node.InnerText))
                    .ToList();
            }
            catch (XPathException)
            {
                return new List<Tuple<string, string>>(0);
            }
        }

        /// <summary>
        /// Gets the multiple values of the InnerText property from an xpath.  The XML returned by this method follows form: 
        /// &lt;node&gt;{default attribute value}InnerText&lt;/node&gt;.
        /// </summary>
        /// <param name="xmlPath">Xml path.</param>
        /// <param name="attribute">Optional specified attribute if that particular node has one.</param>
        /// <param name="defaultAttributeValue">Default value to return in the case when that particular node has no attribute.</param>
        /// <returns>
        /// A list of <see cref="Tuple{T1, T2}"/> objects with elements that refer to the Attribute value and InnerText in the XML.
        /// On failure, this method returns the elements collected so far.
        /// </returns>
        public IList<Tuple<string, string>> GetMultipleInnerTextAndAttribute(string xmlPath, string attribute, string defaultAttributeValue)
        {
            IList<Tuple<string, string>> retVal = new List<Tuple<string, string>>(0);

            try
            {
                // An XPath error stops enumeration, and the partial list gathered so far is
                // returned below.
                foreach (XmlNode node in this.xmlDocument.SelectNodes(xmlPath, this.namespaceManager))
                {
                    // Get attribute or default value contained in parameter.
                    string attVal = (node.Attributes == null || node.Attributes[attribute] == null) ? defaultAttributeValue : node.Attributes[attribute].Value;

                    retVal.Add(new Tuple<string, string>(attVal, node.InnerText));
                }

                return retVal;
            }
            catch (XPathException)
            {
                return retVal;
            }
        }

        /// <summary>
        /// Gets the integer value of the InnerText property from an xpath.
        /// </summary>
        /// <param name="xmlPath">Xml path.</param>
        /// <returns>The integer value of the InnerText property of the first XML node matching the xpath, or null on failure.</returns>
        public int? GetInnerTextInteger(string xmlPath)
        {
            int retVal;

            // A missing node gives an empty string, which fails to parse and returns null.
            if (int.TryParse(this.GetInnerText(xmlPath), out retVal))
            {
                return retVal;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the long integer value of the InnerText property from an xpath.
        /// </summary>
        /// <param name="xmlPath">Xml path.</param>
        /// <returns>The long integer value of the InnerText property of the first XML node matching the xpath, or null on failure.</returns>
        public long? GetInnerTextLong(string xmlPath)
        {
            long retVal;

            if (long.TryParse(this.GetInnerText(xmlPath), out retVal))
            {
                return retVal;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the version value of the InnerText property from an xpath.  In the case of a number without any decimal places,
        /// it will be translated into a version number.
        ///
        /// Eg: "2.4" converts into "2.4"
        ///     " 9 " converts into "9.0.0.0"
        ///     A value that cannot be parsed returns "0.0"
        /// </summary>
        /// <param name="xmlPath">Xml path to use when trying to retrieve <c>InnerText</c> string.</param>
        /// <returns>The version number from the inner text. Formatted appropriately for parsing into a version number.</returns>
        public Version GetInnerTextVersion(string xmlPath)
        {
            try
            {
                var innerText = this.GetInnerText(xmlPath);

                // Some engineers just put in the major version and none of the minor with regex looking at only
                // major and minor numbers. So if unable to create version with innerText will throw exception.
                // Need to unpack Major number of inner text.
                int major;
                // Example: " 9 " parses as 9 (int.TryParse allows surrounding whitespace) and
                // gives 9.0.0.0. "2.4" fails here and is parsed by Version.
                if (int.TryParse(innerText, out major))
                {
                    return new Version(major, 0, 0, 0);
                }

                // An empty or malformed string throws, and the catch returns 0.0.
                return new Version(innerText);
            }
            catch
            {
                return new Version();
            }
        }

        /// <summary>
        /// Gets the multiple integer values of the InnerText property from an xpath.
        /// </summary>
        /// <param name="xmlPath">Xml path.</param>
        /// <returns>
        /// A list of the integer values of the InnerText property of each XML node matching the xpath,
        /// without any nodes whose value are not parseable as integers.
        /// </returns>
        public IList<int> GetMultipleInnerTextIntegers(string xmlPath)
        {
            var retVal = new List<int>();

            foreach (var val in this.GetMultipleInnerText(xmlPath))
            {
                int valInt;

                // Values that do not parse, including ones outside the int range, are skipped
                // silently, so the count can be below the number of nodes.
                if (int.TryParse(val, out valInt))
                {
                    retVal.Add(valInt);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the boolean value of the InnerText property from an xpath.
        /// </summary>
        /// <param name="xmlPath">Xml path.</param>
        /// <returns>The boolean value of the InnerText property of the first XML node matching the xpath, or null on failure.</returns>
        public bool? GetInnerTextBoolean(string xmlPath)
        {
            bool val;
            // Only "true" or "false" are accepted, in any case and with surrounding whitespace.
            // "1" and "yes" give null.
            if (bool.TryParse(this.GetInnerText(xmlPath), out val))
            {
                return val;
            }

            return null;
        }
    }
}
