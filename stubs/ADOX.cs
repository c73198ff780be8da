// Stands in for ADOX (ADO Extensions, a COM library): only the _Collection interface that src/ADOX/Columns.cs
// derives from; nothing in src/ calls an ADOX member.
namespace ADOX
{
    /// <summary>The base interface of ADOX's collections.</summary>
    public interface _Collection
    {
    }
}
