// Stand-in for the maker's Dravator.Framework and Dravator.Framework.IO utilities: the client
// side of the system-tray program's channel, a timer, unzipping (on SharpZipLib) and file lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace Dravator.Framework
{
    /// <summary>
    /// Connects to the tray program on this machine at the port given and raises each message
    /// (a line of text) as DataReceived on the UI thread of the given control. With no server
    /// listening, it keeps trying in the background and the program runs on.
    /// </summary>
    public class SocketExchangeData
    {
        public enum SocketMode
        {
            Client,
            Server,
        }

        public delegate void DataReceivedEvent(string data);

        private readonly int _port;
        private readonly string _address;
        private readonly Control _maintenor;
        private volatile bool _closed;
        private TcpClient _client;
        private Thread _thread;

        public SocketExchangeData(SocketMode mode, int port, string address, Control maintenor)
        {
            _port = port;
            _address = (address == null || address == "*") ? "127.0.0.1" : address;
            _maintenor = maintenor;
            // The control's handle carries the messages over to this (UI) thread.
            if (_maintenor != null && !_maintenor.IsHandleCreated)
            {
                IntPtr handle = _maintenor.Handle;
            }
        }

        public event DataReceivedEvent DataReceived;

        public void StartThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "SocketExchangeData" };
            _thread.Start();
        }

        public void CloseConnection()
        {
            _closed = true;
            TcpClient client = _client;
            if (client != null) client.Close();
        }

        private void Run()
        {
            while (!_closed)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(_address, _port);
                        _client = client;
                        using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                        {
                            string line;
                            while (!_closed && (line = reader.ReadLine()) != null)
                            {
                                Raise(line);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                _client = null;
                if (!_closed) Thread.Sleep(1000);
            }
        }

        private void Raise(string data)
        {
            DataReceivedEvent handler = DataReceived;
            if (handler == null) return;
            if (_maintenor != null)
                _maintenor.BeginInvoke(handler, data);
            else
                handler(data);
        }
    }

    /// <summary>A one-shot timer: Started from Start until the duration has run or Stop.</summary>
    public class Temporisator
    {
        public enum TemporisatorState
        {
            Stopped,
            Started,
        }

        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        public Temporisator()
        {
            State = TemporisatorState.Stopped;
            _timer.Tick += (s, e) => Stop();
        }

        public TemporisatorState State { get; private set; }

        public void Start(int durationMs)
        {
            _timer.Stop();
            _timer.Interval = Math.Max(1, durationMs);
            State = TemporisatorState.Started;
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
            State = TemporisatorState.Stopped;
        }
    }

    public static class ZipUtil
    {
        public static void UnZipFiles(string zipFile, string targetDirectory, string password, bool deleteZip)
        {
            var zip = new FastZip();
            if (!string.IsNullOrEmpty(password)) zip.Password = password;
            zip.ExtractZip(zipFile, targetDirectory, null);
            if (deleteZip) File.Delete(zipFile);
        }
    }
}

namespace Dravator.Framework.IO
{
    public class FileDescriptor
    {
        public FileDescriptor(string absolutePath)
        {
            AbsolutePath = absolutePath;
        }

        public string AbsolutePath { get; private set; }
    }

    public class FileDescriptorList : List<FileDescriptor>
    {
        /// <summary>The files of the folder, without its subfolders.</summary>
        public static FileDescriptorList GetListFromDirectory(string path)
        {
            var list = new FileDescriptorList();
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    list.Add(new FileDescriptor(file));
                }
            }
            return list;
        }
    }
}
