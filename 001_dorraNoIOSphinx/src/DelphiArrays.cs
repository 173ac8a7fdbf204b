using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace dorraNo.IO.Sphinx
{
    /// <summary>
    /// Reads arrays of fixed-layout structures from byte buffers passed back by the client.
    /// </summary>
    static class DelphiArrays
    {
        internal static ArrayList ExtractItems(Object data, Int32 count, Type arrayType)
        {
            // Anything that is not a byte array gives an empty list rather than throwing.
            if (data is Byte[])
                return ExtractItems((Byte[]) data, count, arrayType);
            else
                return new ArrayList();
        }

        internal static ArrayList ExtractItems(Byte[] buffer, Int32 count, Type arrayType)
        {
            ArrayList items = new ArrayList();

            // The buffer is pinned so element addresses stay valid while structures are copied
            // out.
            GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            // A count larger than the buffer holds, as when the items change between the client's
            // calls for the array and for its count, is cut to the items the buffer holds.
            count = Math.Min(count, buffer.Length / Marshal.SizeOf(arrayType));
            for (Int32 i = 0; i < count; i++)
            {
                items.Add(Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(buffer, i * Marshal.SizeOf(arrayType)), arrayType));
            }

            pin.Free();

            return items;
        }
    }
}
