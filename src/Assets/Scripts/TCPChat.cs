/*
 * Defines a Unity component with engine lifecycle hooks and callbacks shaped for asynchronous
 * socket results, a MyPacket record of settable display properties, and a TcpConnectedClient type
 * that is built from a TcpClient together with the TCPChat instance it belongs to.
 */
using System;
using System.Net.Sockets;
using UnityEngine;

public class TCPChat : MonoBehaviour
{ // VARIABLES AND OBJECT CONSTRUCTORS

    /// <summary>
    /// Unity calls Awake once when the component loads, Update once per frame and OnApplicationQuit
    /// before the player exits; it finds these methods by name, so renaming them stops those calls.
    /// </summary>
    public void Awake()
    {
    }

    public void disconnect()
    {

    }
    
    public void OnApplicationQuit()
    {
       

    }

    public void Update()
    {
    }

    /// <summary>
    /// The single IAsyncResult parameter matches the AsyncCallback delegate, so this method, OnRead
    /// and EndConnect can all be passed as completion callbacks to the socket Begin* methods.
    /// </summary>
    public void OnServerConnect(IAsyncResult ar)
    { }

    public void OnDisconnect(TcpConnectedClient client)
    {
        
    }

    public void BroadcastChatMessage(string message)
    {
       
    }

    public void process(string m)
    {
    }

    /// <summary>
    /// Holds only auto-properties. An unset number reads as zero, a bool as false, a string as null
    /// and theColor as transparent black, so a reader cannot tell an unset field from an explicit
    /// zero.
    /// </summary>
    public class MyPacket
    {
        public int blinkState { get; set; }
        public bool live { get; set; }
        public string cmd { get; set; }
        public string scene { get; set; }
        public string data { get; set; }
        public string image { get; set; }
        public string stopall { get; set; }
        public string video { get; set; }
        public bool videoRestartSame { get; set; }
        public bool loop { get; set; }
        public string justify { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int z { get; set; }
        public int offset { get; set; }
        public bool offsetEnable { get; set; }
        public float offsetX { get; set; }
        public float offsetY { get; set; }
        public float xPivot { get; set; }
        public float yPivot { get; set; }
        public float rotation { get; set; }
        public int startFrame { get; set; }
        public int endFrame { get; set; }
        public int blinkSpeed { get; set; }
        public bool isBlinking { get; set; }
        public int fadeType { get; set; }
        public int depth { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public string name { get; set; }
        public string font { get; set; }
        public string text { get; set; }
        public string layer { get; set; }
        public float duration { get; set; }
        public int frame { get; set; }
        public float alpha { get; set; }
        public float size { get; set; }
        /// <summary>
        /// These float channels are stored apart from theColor, and nothing in the class keeps the
        /// two in step.
        /// </summary>
        public float red { get; set; }
        public float green { get; set; }
        public float blue { get; set; }
        public Color32 theColor { get; set; }
        public bool colorType { get; set; }
        public int blinks { get; set; }
        public int charblank { get; set; }
        public int value { get; set; }
        public int frames { get; set; }
        public bool repeatAnim { get; set; }
        public bool hold { get; set; }
      
    }

}

public class TcpConnectedClient
{
    public TcpConnectedClient(TcpClient tcpClient, TCPChat chat)
    {
        
        
    }

    public void Close()
    {
        
    }

    public void OnRead(IAsyncResult ar)
    {
		
    }

    public void EndConnect(IAsyncResult ar)
    {
		
    }

    public void Send(string message)
    {
        
    }

}
