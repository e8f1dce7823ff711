/*
 * Keeps the serial link to the board. StartA makes a 115200-baud port from portName, and
 * ComPortInit opens it and starts a thread that reads it line by line, handing each line to
 * SerialManager. SendData writes only while the port is open. StopSerialCheck and Disconnect end
 * the reading loop and wait for the thread before the port closes.
 */
using System;
using System.IO.Ports;
using System.Threading;
using UnityEngine;

public class NativeInternaluart
{
    static NativeInternaluart instance;
    public static NativeInternaluart Instance => instance ??= new NativeInternaluart();

    // The board's port on the internal UART.
    public string portName = "/dev/ttyS1";

    SerialPort serialPort;
    Thread serialThread;
    volatile bool serialCheck;

    public void StartA()
    {
        // The 100 ms read timeout lets the reading loop check serialCheck again at least that
        // often, so the Join in StopSerialCheck returns.
        serialPort = new SerialPort(portName, 115200) { NewLine = "\n", ReadTimeout = 100 };
    }

    public void ComPortInit()
    {
        try
        {
            serialPort.Open();
        }
        catch (Exception e)
        {
            Debug.Log("COM PORT OPEN ERROR: " + e.Message);
            // If the port fails to open, no reading thread is started and serialCheck stays as it
            // was.
            return;
        }
        serialCheck = true;
        serialThread = new Thread(SerialCheck);
        serialThread.Start();
    }

    // The serial check: hands each line that the board sends to SerialManager.
    void SerialCheck()
    {
        while (serialCheck)
        {
            try
            {
                SerialManager.Instance.ReceiveData(serialPort.ReadLine());
            }
            catch (TimeoutException)
            {
            }
        }
    }

    public void SendData(string data)
    {
        if (serialPort != null && serialPort.IsOpen)
            serialPort.Write(data);
    }

    public void StopSerialCheck(bool stop)
    {
        serialCheck = !stop;
        if (stop)
            serialThread?.Join();
    }

    public void Disconnect()
    {
        StopSerialCheck(true);
        serialPort?.Close();
    }
}
