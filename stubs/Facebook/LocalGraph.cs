// Stand-in for the Facebook Graph API service (not the SDK): answers me, me/albums, <album>/photos and <id> from the folder named by env FB_PHOTOS_DIR (sub-folders are albums, image files are photos, picture URLs are file paths).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Facebook.Unity
{
    internal static class LocalGraph
    {
        static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png" };

        static string Root
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("FB_PHOTOS_DIR");
                return string.IsNullOrEmpty(dir) ? null : Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        /// <summary>The answer object for a GET query such as "me/albums?fields=..&amp;limit=25&amp;after=X",
        /// or null with an error.</summary>
        public static Dictionary<string, object> Get(string query, string userId, out string error)
        {
            error = null;
            var q = query.TrimStart('/');
            var args = new Dictionary<string, string>();
            int mark = q.IndexOf('?');
            if (mark >= 0)
            {
                foreach (var pair in q.Substring(mark + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) args[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
                q = q.Substring(0, mark);
            }
            var parts = q.Split('/');
            // The "fields" argument is never read, so "me" always gives these four keys and albums
            // and photos always give the same keys, whereas the Graph API returns just the fields
            // asked for.
            if (parts.Length == 1 && parts[0] == "me")
                return new Dictionary<string, object> { { "id", userId }, { "name", "Local User" }, { "first_name", "Local" }, { "last_name", "User" } };
            if (parts.Length == 2 && parts[0] == "me" && parts[1] == "albums")
                return Page(Albums().Select(AlbumEntry).ToList(), q, args);
            if (parts.Length == 2 && parts[1] == "photos")
            {
                var album = Resolve(parts[0]);
                if (album != null && Directory.Exists(album))
                    return Page(Photos(album).Select(PhotoEntry).ToList(), q, args);
            }
            if (parts.Length == 1)
            {
                var node = Resolve(parts[0]);
                if (node != null && File.Exists(node))
                    return PhotoEntry(node);
                if (node != null && Directory.Exists(node))
                {
                    var entry = AlbumEntry(node);
                    var cover = Photos(node).FirstOrDefault();
                    if (cover != null) entry["picture"] = cover;
                    return entry;
                }
            }
            error = "Unsupported get request. Object with ID '" + q + "' does not exist";
            return null;
        }

        static IEnumerable<string> Albums()
        {
            var root = Root;
            if (root == null || !Directory.Exists(root)) return new string[0];
            return Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal);
        }

        static IEnumerable<string> Photos(string album)
        {
            return Directory.GetFiles(album)
                .Where(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal);
        }

        /// <summary>Ids are the path below the root, escaped so they hold no '/'.</summary>
        static string IdOf(string path)
        {
            // Ids come out as escaped paths such as "Trip%2Fbeach.jpg", not the numeric strings
            // the Graph API gives.
            return Uri.EscapeDataString(Path.GetRelativePath(Root, path).Replace('\\', '/'));
        }

        static string Resolve(string id)
        {
            var root = Root;
            if (root == null) return null;
            var full = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(id)));
            return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
        }

        static Dictionary<string, object> AlbumEntry(string dir)
        {
            var photos = Photos(dir).ToList();
            var entry = new Dictionary<string, object> { { "id", IdOf(dir) }, { "name", Path.GetFileName(dir) }, { "count", (long)photos.Count } };
            if (photos.Count > 0)
                entry["cover_photo"] = new Dictionary<string, object> { { "id", IdOf(photos[0]) } };
            return entry;
        }

        static Dictionary<string, object> PhotoEntry(string file)
        {
            int width, height;
            ImageSize(file, out width, out height);
            // Each photo lists a single image at its full size, while the Graph API lists several
            // sizes under "images".
            var image = new Dictionary<string, object> { { "width", (long)width }, { "height", (long)height }, { "source", file } };
            return new Dictionary<string, object> { { "id", IdOf(file) }, { "picture", file }, { "images", new List<object> { image } } };
        }

        /// <summary>One page of items after/before a cursor, with "paging" cursors and a "next"
        /// link while more items follow.</summary>
        static Dictionary<string, object> Page(List<Dictionary<string, object>> items, string path, Dictionary<string, string> args)
        {
            int limit = 25, start = 0, end;
            string value;
            if (args.TryGetValue("limit", out value)) int.TryParse(value, out limit);
            if (limit <= 0) limit = 25;
            if (args.TryGetValue("after", out value)) start = Decode(value) + 1;
            if (args.TryGetValue("before", out value))
            {
                end = Math.Min(Decode(value), items.Count);
                start = Math.Max(0, end - limit);
            }
            start = Math.Max(0, Math.Min(start, items.Count));
            end = Math.Min(items.Count, start + limit);
            var answer = new Dictionary<string, object> { { "data", items.GetRange(start, end - start).Cast<object>().ToList() } };
            if (end > start)
            {
                var paging = new Dictionary<string, object> {
                    { "cursors", new Dictionary<string, object> { { "before", Encode(start) }, { "after", Encode(end - 1) } } } };
                var keep = string.Join("", args.Where(a => a.Key != "after" && a.Key != "before")
                    .Select(a => a.Key + "=" + Uri.EscapeDataString(a.Value) + "&"));
                if (end < items.Count) paging["next"] = path + "?" + keep + "after=" + Encode(end - 1);
                if (start > 0) paging["previous"] = path + "?" + keep + "before=" + Encode(start);
                answer["paging"] = paging;
            }
            return answer;
        }

        static string Encode(int index)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(index.ToString(CultureInfo.InvariantCulture)));
        }

        static int Decode(string cursor)
        {
            try { return int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(cursor)), CultureInfo.InvariantCulture); }
            catch (FormatException) { return -1; }
        }

        /// <summary>Width and height from a PNG or JPEG header; 0 x 0 when unknown.</summary>
        static void ImageSize(string file, out int width, out int height)
        {
            width = height = 0;
            var b = File.ReadAllBytes(file);
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return;
            int i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) { i++; continue; }
                int marker = b[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                int length = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (b[i + 5] << 8) | b[i + 6];
                    width = (b[i + 7] << 8) | b[i + 8];
                    return;
                }
                i += 2 + length;
            }
        }
    }
}
