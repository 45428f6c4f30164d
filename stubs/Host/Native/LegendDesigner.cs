// The plain stand-in of the native host: what its legend designer glue calls (writing a workspace's
// lines to an open file, copies of strings, paper units, making the object a legend row stands
// for). What is written to a file is printed with the file's number; an object is its type (point,
// line, region, collection) and style.
using System;

internal partial class Module1
{
    /// <summary>
    /// Writes the string to the file: the stand-in prints it, a line each; -1 (EOF) for no file.
    /// </summary>
    internal static unsafe int fputs(sbyte* text, _iobuf* file)
    {
        if (file == null)
        {
            return -1;
        }
        foreach (string line in new string(text).TrimEnd('\n').Split('\n'))
        {
            Console.WriteLine("host: file {0}: {1}", file->fd, line.TrimEnd('\r'));
        }
        return 0;
    }

    /// <summary>
    /// A copy of the string on the host's heap.
    /// </summary>
    internal static unsafe sbyte* _strdup(sbyte* text)
    {
        int length = 0;
        while (text[length] != 0)
        {
            length++;
        }
        sbyte* copy = (sbyte*)DataGridHost.AllocBelow4GB(length + 1);
        for (int i = 0; i <= length; i++)
        {
            copy[i] = text[i];
        }
        return copy;
    }

    /// <summary>
    /// How many of the paper unit go to an inch (the units of the legend frame dialog's list:
    /// inches, centimetres, millimetres, points, picas); 1 for another unit.
    /// </summary>
    internal static double PaperUnitsPerInch(short unit)
    {
        double[] perInch = { 1.0, 2.54, 25.4, 72.0, 6.0 };
        int index = GetCurrentPaperUnitIndex(unit);
        return index < perInch.Length ? perInch[index] : 1.0;
    }

    /// <summary>
    /// The object of the style: a point of a symbol (3), a line of a pen (1), a region of a fill
    /// (2), a collection (5); 0 for another style type.
    /// </summary>
    internal static unsafe short StyleSampleObject(uint hStyle, int styleType, OBJECT* obj)
    {
        const short OT_POINT = 1, OT_LINE = 2, OT_REGION = 3, OT_COLLECTION = 4;
        short[] types = { 0, OT_LINE, OT_REGION, OT_POINT, 0, OT_COLLECTION };
        if (styleType < 0 || styleType >= types.Length || types[styleType] == 0)
        {
            return 0;
        }
        *obj = new OBJECT();
        obj->type = types[styleType];
        obj->hStyle = hStyle;
        return 1;
    }
}
