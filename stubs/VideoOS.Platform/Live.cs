// Stand-in for the MIP SDK's live metadata source: delivers the packet files (*.xml) of a
// metadata device's folder, once each, in name order, as they appear.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace VideoOS.Platform.Live
{
    [Flags]
    public enum LiveStatusFlags
    {
        CameraConnectionLost = 1,
        DatabaseFail = 2,
        DiskFull = 4
    }

    public class LiveStatusEventArgs : EventArgs
    {
        public LiveStatusFlags ChangedStatusFlags { get; set; }
    }

    public class MetadataContent
    {
        private readonly string _metadata;

        public MetadataContent(string metadata)
        {
            _metadata = metadata;
        }

        public string GetMetadataString()
        {
            return _metadata;
        }
    }

    public class MetadataLiveContent
    {
        public MetadataContent Content { get; set; }
    }

    public class MetadataLiveSource
    {
        private readonly Item _item;
        private readonly HashSet<string> _delivered = new HashSet<string>();
        private bool _connected = true;
        private Timer _timer;

        public MetadataLiveSource(Item item)
        {
            _item = item;
        }

        public bool LiveModeStart { get; set; }
        public event Action<MetadataLiveSource, MetadataLiveContent> LiveContentEvent;
        public event EventHandler<LiveStatusEventArgs> LiveStatusEvent;
        public event Action<MetadataLiveSource, Exception> ErrorEvent;

        /// <summary>
        /// In this stub, Init only starts a 100 ms poll of the device's folder; in the MIP SDK,
        /// Init connects to the live metadata stream instead.
        /// </summary>
        public void Init()
        {
            _timer = new Timer(Poll, null, 100, 100);
        }

        private void Poll(object state)
        {
            lock (_delivered)
            {
                if (!LiveModeStart || LiveContentEvent == null) return;
                if (!Directory.Exists(_item.Folder))
                {
                    if (_connected) LiveStatusEvent?.Invoke(this, new LiveStatusEventArgs() { ChangedStatusFlags = LiveStatusFlags.CameraConnectionLost });
                    _connected = false;
                    return;
                }
                _connected = true;
                foreach (string file in Directory.GetFiles(_item.Folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (!_delivered.Add(file)) continue;
                    string packet;
                    try
                    {
                        packet = File.ReadAllText(file);
                    }
                    catch (Exception ex)
                    {
                        ErrorEvent?.Invoke(this, ex);
                        continue;
                    }
                    LiveContentEvent(this, new MetadataLiveContent() { Content = new MetadataContent(packet) });
                }
            }
        }
    }
}
