/*
 * Writes an embedded resource to disk, and copies structs with a fixed marshalled layout to and
 * from byte arrays. Deserialize turns received payload bytes into the protocol structs. Serialize
 * produces bytes of the same layout.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SignedUrl.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// The resource name doubles as the output file name. A missing resource writes nothing and
        /// raises no error. An existing file at that path is overwritten.
        /// </summary>
        public static void ExtractSaveResource(string filename, string location)
        {
            using (Stream resourceToSave = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename))
            {
                if (resourceToSave != null)
                {
                    using (var streamToResourceLocation = File.Create(Path.Combine(location, filename)))
                    {
                        resourceToSave.CopyTo(streamToResourceLocation);
                    }
                }
            }
        }

        public static object Deserialize(byte[] bytes, System.Type type)
        {
            int size = Marshal.SizeOf(type);

            // Trailing bytes past the struct size are ignored. A buffer shorter than the
            // marshalled size, such as 1 byte for a 2-byte header, yields null.
            if (bytes == null || bytes.Length == 0 || size > bytes.Length)
            {
                return null;
            }

            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            object structure = Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            handle.Free();

            return structure;
        }

        public static byte[] Serialize(object structure)
        {
            // The buffer length is the marshalled size, so fixed arrays count at their full
            // SizeConst.
            byte[] bytes = new byte[Marshal.SizeOf(structure)];
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            System.IntPtr pBuffer = handle.AddrOfPinnedObject();
            Marshal.StructureToPtr(structure, pBuffer, false);
            handle.Free();

            return bytes;
        }
    }
}
