using System.Collections.Generic;
using System.Xml;
using miWFSClient;

internal partial class Module1
{
    private const string GmlNamespace = "http://www.opengis.net/gml";

    /// <summary>
    /// Writes a multipoint's points as pointMember/Point elements under its MultiPoint element;
    /// stops at the first point that fails.
    /// </summary>
    internal static unsafe bool WriteGmlMultiPoint(Gml2Writer* writer, OBJECT* pObject, XmlDocument pXML, XmlElement pRootNode)
    {
        bool bRetVal = true;
        polygon* sections = (polygon*)(uint)pObject->polygons;
        for (int s = 0; bRetVal && s < pObject->npolygons; s++)
        {
            for (int i = 0; bRetVal && i < sections[s].npnt; i++)
            {
                XmlElement member = pXML.CreateElement("gml", "pointMember", GmlNamespace);
                pRootNode.AppendChild(member);
                XmlElement point = pXML.CreateElement("gml", "Point", GmlNamespace);
                member.AppendChild(point);
                bRetVal = WriteGmlPoint(writer, sections[s].pnt + i, pXML, point, false);
            }
        }
        return bRetVal;
    }

    /// <summary>
    /// Writes a polyline's sections as lineStringMember/LineString elements under its
    /// MultiLineString element; stops at the first section that fails.
    /// </summary>
    internal static unsafe bool WriteGmlMultiLineString(Gml2Writer* writer, OBJECT* pObject, XmlDocument pXML, XmlElement pRootNode)
    {
        bool bRetVal = true;
        polygon* sections = (polygon*)(uint)pObject->polygons;
        for (int s = 0; bRetVal && s < pObject->npolygons; s++)
        {
            bRetVal = WriteGmlSimpleLineString(writer, sections + s, pXML, pRootNode);
        }
        return bRetVal;
    }

    /// <summary>
    /// Writes a region's rings as polygonMember/Polygon elements under its MultiPolygon element. A
    /// ring inside an odd number of the rings before it is a hole (innerBoundaryIs) of the last
    /// outer ring that holds it; the others begin polygons (outerBoundaryIs). Stops at the first
    /// ring that fails.
    /// </summary>
    internal static unsafe bool WriteGmlMultiPolygon(Gml2Writer* writer, OBJECT* pObject, XmlDocument pXML, XmlElement pRootNode)
    {
        bool bRetVal = true;
        polygon* rings = (polygon*)(uint)pObject->polygons;
        List<int> outerRings = new List<int>();
        List<XmlElement> polygons = new List<XmlElement>();
        for (int r = 0; bRetVal && r < pObject->npolygons; r++)
        {
            int depth = 0;
            for (int o = 0; o < r; o++)
            {
                if (rings[r].npnt > 0 && RingContains(rings + o, rings[r].pnt[0]))
                {
                    depth++;
                }
            }
            int owner = outerRings.FindLastIndex(o => RingContains(rings + o, rings[r].pnt[0]));
            XmlElement boundary;
            if (depth % 2 == 1 && owner >= 0)
            {
                boundary = pXML.CreateElement("gml", "innerBoundaryIs", GmlNamespace);
                polygons[owner].AppendChild(boundary);
            }
            else
            {
                XmlElement member = pXML.CreateElement("gml", "polygonMember", GmlNamespace);
                pRootNode.AppendChild(member);
                XmlElement polygonNode = pXML.CreateElement("gml", "Polygon", GmlNamespace);
                member.AppendChild(polygonNode);
                boundary = pXML.CreateElement("gml", "outerBoundaryIs", GmlNamespace);
                polygonNode.AppendChild(boundary);
                outerRings.Add(r);
                polygons.Add(polygonNode);
            }
            bRetVal = WriteGmlLinearRing(writer, rings + r, pXML, boundary);
        }
        return bRetVal;
    }

    /// <summary>
    /// Whether the point lies inside the ring (crossings of a ray to its right).
    /// </summary>
    private static unsafe bool RingContains(polygon* ring, LPNT point)
    {
        bool inside = false;
        LPNT* p = ring->pnt;
        for (int i = 0, j = ring->npnt - 1; i < ring->npnt; j = i++)
        {
            if ((p[i].y > point.y) != (p[j].y > point.y)
                && point.x < (double)(p[j].x - p[i].x) * (point.y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
            {
                inside = !inside;
            }
        }
        return inside;
    }
}
