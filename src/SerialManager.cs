public class SerialManager
{
    static SerialManager instance;
    public static SerialManager Instance => instance ??= new SerialManager();

    public string serialVer = "";
    public string serialKey = "";

    // A key that is not of the serial form that SerialInputPage takes: 14 characters, 15 with a K.
    public bool errorKey => serialKey != "" && serialKey.Length != (serialKey.Contains("K") ? 15 : 14);
    // An old board gives its version and has no key.
    public bool oldSerialBoard => serialVer != "" && serialKey == "";

    public void ReceiveData(string line)
    {
        line = line.Trim();
        if (line.StartsWith("VER:"))
            serialVer = line.Substring(4);
        else if (line.StartsWith("KEY:"))
            serialKey = line.Substring(4);
    }

    public void SerialExit()
    {
        NativeInternaluart.Instance.StopSerialCheck(true);
    }
}
