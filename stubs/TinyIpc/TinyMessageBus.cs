// Replacement for the TinyIpc library's message bus (not served by any registry here), with only
// the members this project calls. Messages cross processes of the same user as files in a folder
// per channel under the temp folder; every open bus polls that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TinyIpc.Messaging
{
    public class TinyMessageReceivedEventArgs : EventArgs
    {
        public byte[] Message { get; set; }
    }

    public class TinyMessageBus : IDisposable
    {
        private const string MessageExtension = ".msg";
        private static readonly TimeSpan MessageLifetime = TimeSpan.FromMinutes(1);
        private static readonly object SequenceLock = new object();
        private static long _lastTicks;

        private readonly string _folder;
        private readonly string _busId = Guid.NewGuid().ToString("N");
        private readonly HashSet<string> _seen;
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private readonly Thread _poller;

        public TinyMessageBus(string channelName)
        {
            if (string.IsNullOrWhiteSpace(channelName))
            {
                throw new ArgumentNullException(nameof(channelName));
            }

            var channel = string.Concat(channelName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            _folder = Path.Combine(Path.GetTempPath(), "TinyIpc-" + Environment.UserName, channel);
            Directory.CreateDirectory(_folder);
            // Messages already in the folder were published before this bus was opened.
            _seen = new HashSet<string>(ListMessages());
            _poller = new Thread(Poll) { IsBackground = true, Name = "TinyMessageBus " + channelName };
            _poller.Start();
        }

        public event EventHandler<TinyMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Written before the task is returned, so messages keep the order they were published in.
        /// </summary>
        public Task PublishAsync(byte[] message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            long ticks;
            lock (SequenceLock)
            {
                ticks = _lastTicks = Math.Max(DateTime.UtcNow.Ticks, _lastTicks + 1);
            }

            var name = $"{ticks:D19}-{_busId}{MessageExtension}";
            var temporary = Path.Combine(_folder, name + ".tmp");
            File.WriteAllBytes(temporary, message);
            lock (_seen)
            {
                _seen.Add(name);
            }

            File.Move(temporary, Path.Combine(_folder, name));
            return Task.FromResult(0);
        }

        private IEnumerable<string> ListMessages()
        {
            return Directory.GetFiles(_folder, "*" + MessageExtension).Select(Path.GetFileName);
        }

        private void Poll()
        {
            while (!_stop.WaitOne(20))
            {
                try
                {
                    var present = ListMessages().OrderBy(x => x, StringComparer.Ordinal).ToList();
                    List<string> arrived;
                    lock (_seen)
                    {
                        arrived = present.Where(x => !_seen.Contains(x)).ToList();
                        _seen.IntersectWith(present);
                        _seen.UnionWith(arrived);
                    }

                    foreach (var name in arrived)
                    {
                        if (_stop.WaitOne(0))
                        {
                            return;
                        }

                        Deliver(Path.Combine(_folder, name));
                    }

                    foreach (var name in present.Except(arrived))
                    {
                        RemoveExpired(Path.Combine(_folder, name));
                    }
                }
                catch (IOException)
                {
                    // The folder or a file went away between listing and reading; the next poll
                    // sees the folder as it is then.
                }
            }
        }

        private void Deliver(string file)
        {
            byte[] message;
            try
            {
                message = File.ReadAllBytes(file);
            }
            catch (IOException)
            {
                return;
            }

            try
            {
                MessageReceived?.Invoke(this, new TinyMessageReceivedEventArgs { Message = message });
            }
            catch (Exception)
            {
                // A failing handler loses its own message only; the bus goes on delivering.
            }
        }

        private static void RemoveExpired(string file)
        {
            try
            {
                if (DateTime.UtcNow - File.GetLastWriteTimeUtc(file) > MessageLifetime)
                {
                    File.Delete(file);
                }
            }
            catch (IOException)
            {
            }
        }

        public void Dispose()
        {
            _stop.Set();
            if (Thread.CurrentThread != _poller)
            {
                _poller.Join();
                _stop.Dispose();
            }
        }
    }
}
