/*
 * Shared static state for talking to a serial device. setupCom stores the port and sets running,
 * and sendData queues each command's bytes in dataToSend_. The three next-time stamps start at the
 * current Unix time in milliseconds, and time_const holds 30 ms.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using UnityEngine;

public static class t_com
{
    public static long next_time, next_timeLED, next_timeLS, time_const;
    public static bool running, dataIncoming, gettingData, ligthshowIncoming;
    public static SerialPort serialDevice;
    public static ArrayList dataToSend_;
    public static List<IDictionary<string, int>> queue;

    static t_com()
    {
        next_time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); 
        next_timeLED = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        next_timeLS = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        time_const = 30;  // ms
        running = false;
        dataIncoming = false;
        gettingData = false;
        ligthshowIncoming = false;
        dataToSend_ = new ArrayList();
        queue = new List<IDictionary<string, int>>();
    }

    public static void setupCom(SerialPort ser)
    {
        serialDevice = ser;
        running = true;
    }

    public static void sendData(params byte[] cmd)
    {
        // Locking SyncRoot keeps concurrent adds from corrupting the ArrayList, as long as every
        // user of the list locks the same object.
        lock (dataToSend_.SyncRoot)
        {
            dataToSend_.Add(cmd);
        }
    }
}
