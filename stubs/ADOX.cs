namespace ADOX
{
    public interface _Collection
    {
    }
}
