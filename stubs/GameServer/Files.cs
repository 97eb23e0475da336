// Stand-in for the game server's file service and CDN: DownloadFile/Path answers the address of a
// file, and /files/<path> serves it, from GameServerData/files/ beside the server. A "<name>.tar.gz"
// that is not there as a file but as a folder "<name>/" is packed on request (tar entries under
// "<name>/"), which is how the level pack HomeDesign/Levels.tar.gz is made from the game's own levels.
using System;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;

namespace GameServer
{
    internal class Files
    {
        private const string PackSuffix = ".tar.gz";

        private readonly Server server;

        public Files(Server server)
        {
            this.server = server;
        }

        private static string Root
        {
            get { return Path.Combine(Server.DataFolder, "files"); }
        }

        /// <summary>
        /// GET DownloadFile/Path?filePath= → the file's URL on this server as a JSON string; 404 when
        /// there is no such file.
        /// </summary>
        public Reply Address(Request request)
        {
            var missing = Reply.Missing(request, "filePath");
            if (missing != null) return missing;
            string path = request.Arg("filePath").TrimStart('/');
            if (Find(path) == null) return Reply.Error(404, "no file " + path);
            return Reply.Json(server.FileUrl(path));
        }

        /// <summary>
        /// GET files/&lt;path&gt; → the file's bytes; 404 when there is no such file.
        /// </summary>
        public Reply Get(string path)
        {
            string full = Find(path);
            if (full == null) return Reply.Error(404, "no file " + path);
            var reply = new Reply { ContentType = ContentType(path) };
            reply.Body = File.Exists(full) ? File.ReadAllBytes(full) : Pack(full);
            return reply;
        }

        /// <summary>
        /// The file, or the folder to pack, that serves path; null when none (or outside the root).
        /// </summary>
        private static string Find(string path)
        {
            string root = Path.GetFullPath(Root) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, path));
            if (!full.StartsWith(root, StringComparison.Ordinal)) return null;
            if (File.Exists(full)) return full;
            if (full.EndsWith(PackSuffix, StringComparison.Ordinal))
            {
                string folder = full.Substring(0, full.Length - PackSuffix.Length);
                if (Directory.Exists(folder)) return folder;
            }
            return null;
        }

        private static byte[] Pack(string folder)
        {
            string name = Path.GetFileName(folder);
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal, true))
                using (var tar = new TarWriter(gzip, TarEntryFormat.Ustar, true))
                {
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        string entry = name + "/" + Path.GetRelativePath(folder, file).Replace('\\', '/');
                        tar.WriteEntry(file, entry);
                    }
                }
                return output.ToArray();
            }
        }

        private static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".json": return "application/json";
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                case ".xml": return "text/xml";
                case ".txt": return "text/plain";
                case ".gz": return "application/gzip";
            }
            return "application/octet-stream";
        }
    }
}
