// Stand-in for Milestone's MIP SDK (VideoOS.Platform), not the real one: only the members this
// product calls. The site (cameras, metadata, event record) is the folder that XPROTECT_SITE names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    internal static class Site
    {
        internal static string Folder
        {
            get { return Environment.GetEnvironmentVariable("XPROTECT_SITE") ?? Environment.CurrentDirectory; }
        }

        internal static Guid IdOf(string name)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
            }
        }
    }

    public enum EnvironmentType
    {
        Service
    }

    public class FQID
    {
        public Guid ObjectId { get; set; }
    }

    /// <summary>
    /// A camera is a folder of the site; its metadata device is the camera's "metadata" folder.
    /// </summary>
    public class Item
    {
        internal string Folder;

        internal Item(string name, string folder)
        {
            Name = name;
            Folder = folder;
            FQID = new FQID() { ObjectId = Site.IdOf(name) };
        }

        public FQID FQID { get; set; }
        public string Name { get; set; }

        public List<Item> GetRelated()
        {
            string metadata = Path.Combine(Folder, "metadata");
            return Directory.Exists(metadata) ? new List<Item>() { new Item(Name + " metadata", metadata) } : new List<Item>();
        }
    }

    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        /// <summary>
        /// The cameras of the site.
        /// </summary>
        public List<Item> GetItems()
        {
            return Directory.GetDirectories(Site.Folder).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new Item(Path.GetFileName(d), d)).ToList();
        }
    }

    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public void Log(bool error, string source, string text, Exception ex = null)
        {
            // In this stub, Log only prints to the console; the MIP SDK writes it to the product's
            // log.
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}{4}", DateTime.Now, error ? "Error" : "Info", source, text, ex == null ? "" : " - " + ex.Message);
        }

        /// <summary>
        /// Server.NewEventCommand with an AnalyticsEvent is the Event Server receiving the event.
        /// </summary>
        public void SendMessage(Message message)
        {
            // This stub drops every other message; the MIP SDK passes messages on to their
            // registered receivers.
            if (message.MessageId == "Server.NewEventCommand" && message.Data is AnalyticsEvent analyticsEvent)
            {
                EventServer.Record(analyticsEvent.EventHeader);
            }
        }
    }

    public class CommunicationMIPException : Exception
    {
    }

    public abstract class PluginDefinition
    {
        public abstract void Init();
        public abstract void Close();
        public abstract Guid Id { get; }
        public abstract Guid SharedNodeId { get; }
        public abstract string Name { get; }
        public abstract string Manufacturer { get; }
        public abstract string VersionString { get; }
        public abstract System.Drawing.Image Icon { get; }
        public abstract bool UserControlFillEntirePanel { get; }
        public abstract List<BackgroundPlugin> BackgroundPlugins { get; }
    }
}

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract List<EnvironmentType> TargetEnvironments { get; }
    }
}

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; }
        public object Data { get; set; }
    }
}
