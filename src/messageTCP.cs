/*
 * Keeps one shared TCP connection to a fixed port at an address read at type initialization:
 * connectTCP opens it, sendTCP writes newline-terminated UTF-8 text only while it is open, and
 * disconnectTCP closes it and clears the field.
 */
using System;
using System.Net.Sockets;
using System.Text;

public static class messageTCP
{
    private static TcpClient client = null;
    private static int port = 12345;
    private static string ipAddress;

    /// <summary>
    /// The address is copied once, on first use of the class, so later changes to pinAPI.ipAddress
    /// are not picked up.
    /// </summary>
    static messageTCP()
    {
        // Retrieve the IP address
        ipAddress = pinAPI.ipAddress;
    }

	public static void connectTCP()
	{
try {
        client = new TcpClient(ipAddress, port);
        UnityEngine.Debug.Log("Connected to Windows Form app @ " + ipAddress);
    } catch (Exception e) {
        UnityEngine.Debug.Log("Error connecting to Windows Form app: " + e.Message); 
        // Leaving client null makes sendTCP do nothing until a later connect succeeds.
        client = null;
    }
	}
	
	public static void disconnectTCP()
	{
		if(client != null)
		{
			client.Close();
			client = null;
			UnityEngine.Debug.Log("Disconnected from Windows Form app @ " + ipAddress);
		}
	}
	
	public static void sendTCP(string message)
    {
        if (client != null)
        {
            try
            {
                // The appended newline ends each message, so several sends arrive as separate
                // lines.
                byte[] data = Encoding.UTF8.GetBytes(message + Environment.NewLine);
                client.GetStream().Write(data, 0, data.Length);
                client.GetStream().Flush();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Error sending message to Windows Form app: " + e.Message);
            }
        }
    }
}
