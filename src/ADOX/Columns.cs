/*
 * Declares the ADOX Columns COM collection interface, exposing only a read-only Count under its
 * dispatch ID.
 */
namespace ADOX
{
    using System;
    using System.Runtime.InteropServices;
    using System.Reflection;

    [ComImport, Guid("0000061D-0000-0010-8000-00AA006D2EA4"), TypeIdentifier, DefaultMember("Item")]
    public interface Columns : _Collection
    {
        int Count
        {
            [DispId(0x60020000)]
            get;
        }
    }
}
