namespace Misavo;

/// A device found nearby, known by its address; the name may come later.
internal sealed class Peripheral
{
    public Peripheral(ulong address, string name)
    {
        Address = address;
        Name = name;
    }

    public ulong Address { get; }

    public string Name { get; set; }

    /// <summary>
    /// First eight of the twelve hex digits, e.g. address 0x0000A1B2C3D4E5F6 prints A1B2C3D4E5F6
    /// and gives "A1B2C3D4".
    /// </summary>
    public string ShortId => Address.ToString("X12").Substring(0, 8);

    /// <summary>
    /// Blank or whitespace names fall back, since a name may not have arrived yet.
    /// </summary>
    public string DisplayName => !string.IsNullOrWhiteSpace(Name) ? Name : "Unnamed device";
}
