namespace Scada.Client;

/// <summary>
/// Represents the options of a connection to the Server.
/// <para>Представляет параметры соединения с Сервером.</para>
/// </summary>
[Serializable]
public class ConnectionOptions
{
    public string Host { get; set; } = "localhost";

    public int Port { get; set; } = 10000;

    public string Username { get; set; } = "";

    public string Password { get; set; } = "";
}
