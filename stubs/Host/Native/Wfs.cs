// The plain stand-in of the native host: what its WFS client does for the program's glue. It makes
// GetFeature requests (WFS XML) of a feature type, reads one saved with a table, narrows one to the
// selection a file holds (an ogc:Filter), and keeps the user's choice of keeping the temporary
// request files. Its memory lies below 4 GB, so that addresses fit the program's 32-bit slots.
using System;
using System.IO;
using System.Xml;

internal partial class Module1
{
    private const string WfsNamespace = "http://www.opengis.net/wfs";
    private const string OgcNamespace = "http://www.opengis.net/ogc";

    /// <summary>
    /// Whether the requests posted and the answers read stay on disk (a preference of the host).
    /// </summary>
    internal static bool s_keepWfsTempFiles;

    internal static bool DoWeKeepWFSTempFiles()
    {
        return s_keepWfsTempFiles;
    }

    /// <summary>
    /// The GetFeature request of the feature type typeName of the service at url, in the version,
    /// GML and coordinate system given; with bOverrideCoordinateOrder a 1.1 request names the
    /// system in its x/y form (EPSG:n) instead of its URN. Null for an empty type name.
    /// </summary>
    internal static unsafe WFSGetFeatureXml* CreateWFSGetFeatureXml(WFSClient* client, char* url, char* typeName, char* crsName, WFSVersion* version,
        GMLType gmlType, bool bOverrideCoordinateOrder)
    {
        string name = typeName != null ? new string(typeName) : null;
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        string versionText = version->major + "." + version->minor + "." + version->revision;
        XmlDocument request = new XmlDocument();
        XmlElement getFeature = request.CreateElement("wfs", "GetFeature", WfsNamespace);
        getFeature.SetAttribute("service", "WFS");
        getFeature.SetAttribute("version", versionText);
        getFeature.SetAttribute("outputFormat", gmlType == GMLType.GML3 ? "text/xml; subtype=gml/3.1.1" : "GML2");
        request.AppendChild(getFeature);
        XmlElement query = request.CreateElement("wfs", "Query", WfsNamespace);
        query.SetAttribute("typeName", name);
        string crs = crsName != null ? new string(crsName) : string.Empty;
        if (bOverrideCoordinateOrder && version->minor >= 1 && crs.StartsWith("urn:", StringComparison.OrdinalIgnoreCase))
        {
            crs = "EPSG:" + crs.Substring(crs.LastIndexOf(':') + 1);
        }
        if (crs.Length > 0)
        {
            query.SetAttribute("srsName", crs);
        }
        getFeature.AppendChild(query);
        return NewGetFeatureXml(url != null ? new string(url) : new string(client->url), request.OuterXml);
    }

    /// <summary>
    /// The GetFeature request saved in the file (a table's request), sent to the client's service.
    /// Null when the file holds none.
    /// </summary>
    internal static unsafe WFSGetFeatureXml* CreateWFSGetFeatureXml(WFSClient* client, char* fileName)
    {
        XmlDocument request = new XmlDocument();
        try
        {
            request.Load(new string(fileName));
        }
        catch (Exception)
        {
            return null;
        }
        if (request.DocumentElement == null || request.DocumentElement.LocalName != "GetFeature")
        {
            return null;
        }
        return NewGetFeatureXml(new string(client->url), request.OuterXml);
    }

    /// <summary>
    /// The request of featureXml with the filter of the selection file (an ogc:Filter) in its query;
    /// the request as it is when there is no such file. Null when the file holds no filter.
    /// </summary>
    internal static unsafe WFSGetFeature* CreateWFSGetFeature(WFSClient* client, WFSGetFeatureXml* featureXml, char* selectionFile)
    {
        XmlDocument request = new XmlDocument();
        request.LoadXml(new string(featureXml->request));
        string path = selectionFile != null ? new string(selectionFile) : null;
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
        {
            XmlDocument selection = new XmlDocument();
            selection.Load(path);
            if (selection.DocumentElement == null || selection.DocumentElement.LocalName != "Filter" || selection.DocumentElement.NamespaceURI != OgcNamespace)
            {
                return null;
            }
            XmlNode query = request.DocumentElement.GetElementsByTagName("Query", WfsNamespace)[0];
            query.AppendChild(request.ImportNode(selection.DocumentElement, true));
        }
        WFSGetFeature* getFeature = (WFSGetFeature*)DataGridHost.AllocBelow4GB(sizeof(WFSGetFeature));
        getFeature->url = featureXml->url;
        getFeature->request = HostWideString(request.OuterXml);
        return getFeature;
    }

    private static unsafe WFSGetFeatureXml* NewGetFeatureXml(string url, string request)
    {
        WFSGetFeatureXml* featureXml = (WFSGetFeatureXml*)DataGridHost.AllocBelow4GB(sizeof(WFSGetFeatureXml));
        featureXml->url = HostWideString(url);
        featureXml->request = HostWideString(request);
        return featureXml;
    }

    internal static unsafe char* HostWideString(string text)
    {
        char* memory = (char*)DataGridHost.AllocBelow4GB((text.Length + 1) * sizeof(char));
        for (int i = 0; i < text.Length; i++)
        {
            memory[i] = text[i];
        }
        memory[text.Length] = '\0';
        return memory;
    }
}
