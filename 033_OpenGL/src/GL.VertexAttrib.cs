/*
 * Forwards generic vertex attribute calls from managed code to the GL entry points held in
 * Delegates, adding only the marshaling each argument shape needs. Scalar overloads pass their
 * values straight through, and IntPtr overloads pass an address the caller owns. Array overloads
 * pin the array for the length of one call and free the pin afterwards. The object overloads of
 * the attribute pointer calls keep their pin instead, storing it in the static arrayPointerPins
 * map under a key built from the attribute index, because GL reads that memory again at later draw
 * calls. That map is the only state these methods share, and a lock guards it.
 */
namespace OpenGL
{
    public static partial class GL
    {
        /// <summary>
        /// Most pinned-array overloads in this class follow one pattern: the array is pinned, its
        /// first element's address goes to the driver, and the pin is released once the call
        /// returns. Pinning stops the garbage collector from moving the array while native code
        /// reads through the raw address. This byte[] is read as signed bytes, so 0xFF arrives as
        /// -1 and normalizes to -1.0 rather than 1.0.
        /// </summary>
        public static void VertexAttrib4NbvARB(uint index, byte[] v)
        {
            // Alloc runs before the try, so if pinning itself throws there is no handle to free,
            // and only a handle that was actually created reaches the finally.
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4NbvARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                // Freeing in finally releases the pin even when the native call throws, so a
                // failed call cannot leave the array fixed in the heap.
                handle.Free();
            }
        }
        /// <summary>
        /// The caller owns the memory behind v and must keep it valid for the call. The driver
        /// reads four ints and maps each into [-1, 1], so int.MaxValue becomes 1.0 and 0 stays 0.0.
        /// </summary>
        public static void VertexAttrib4Niv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4Niv.Invoke(index, v);
        }
        /// <summary>
        /// v must hold at least four ints. Nothing here checks the length, and elements after the
        /// fourth are ignored.
        /// </summary>
        public static void VertexAttrib4Niv(uint index, int[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4Niv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Takes the same normalized int input, but it goes through its own delegate,
        /// glVertexAttrib4NivARB, rather than sharing glVertexAttrib4Niv's.
        /// </summary>
        public static void VertexAttrib4NivARB(uint index, int[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4NivARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4NivARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4NivARB.Invoke(index, v);
        }
        /// <summary>
        /// Signed shorts are normalized into [-1, 1], so 32767 becomes 1.0 and 0 stays 0.0. The
        /// address must point at four consecutive shorts.
        /// </summary>
        public static void VertexAttrib4Nsv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4Nsv.Invoke(index, v);
        }
        /// <summary>
        /// The attribute's current value is read from the array during the call, which is why the
        /// pin can end as soon as the delegate returns.
        /// </summary>
        public static void VertexAttrib4Nsv(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4Nsv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4NsvARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4NsvARB.Invoke(index, v);
        }
        public static void VertexAttrib4NsvARB(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4NsvARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Unsigned bytes are normalized by dividing by 255, so (255, 0, 128, 255) becomes (1.0,
        /// 0.0, about 0.502, 1.0). The four values travel by value, so nothing needs pinning.
        /// </summary>
        public static void VertexAttrib4Nub(uint index, byte x, byte y, byte z, byte w)
        {
            Delegates.glVertexAttrib4Nub.Invoke(index, x, y, z, w);
        }
        public static void VertexAttrib4NubARB(uint index, byte x, byte y, byte z, byte w)
        {
            Delegates.glVertexAttrib4NubARB.Invoke(index, x, y, z, w);
        }
        public static void VertexAttrib4Nubv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4Nubv.Invoke(index, v);
        }
        /// <summary>
        /// Each byte is read unsigned here, the opposite of VertexAttrib4NbvARB, so 0xFF gives 1.0
        /// rather than -1.0.
        /// </summary>
        public static void VertexAttrib4Nubv(uint index, byte[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4Nubv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4NubvARB(uint index, byte[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4NubvARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4NubvARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4NubvARB.Invoke(index, v);
        }
        /// <summary>
        /// uint.MaxValue (4294967295) normalizes to 1.0, and half of it to about 0.5. The array
        /// must hold four elements.
        /// </summary>
        public static void VertexAttrib4Nuiv(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4Nuiv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4Nuiv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4Nuiv.Invoke(index, v);
        }
        public static void VertexAttrib4NuivARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4NuivARB.Invoke(index, v);
        }
        public static void VertexAttrib4NuivARB(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4NuivARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// The array is typed short, but the native call reads unsigned shorts, so the same 16 bits
        /// are reinterpreted. A stored -1 arrives as 65535 and normalizes to 1.0, while -32768
        /// arrives as 32768, about 0.5.
        /// </summary>
        public static void VertexAttrib4Nusv(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4Nusv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4Nusv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4Nusv.Invoke(index, v);
        }
        public static void VertexAttrib4NusvARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4NusvARB.Invoke(index, v);
        }
        /// <summary>
        /// The ARB form has the same reinterpretation of short bits as unsigned, so callers fill
        /// the array as if it held ushort values.
        /// </summary>
        public static void VertexAttrib4NusvARB(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4NusvARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Without the N, values convert straight to float with no scaling, so 255 becomes 255.0
        /// and -1 becomes -1.0.
        /// </summary>
        public static void VertexAttrib4s(uint index, short x, short y, short z, short w)
        {
            Delegates.glVertexAttrib4s.Invoke(index, x, y, z, w);
        }
        public static void VertexAttrib4sARB(uint index, short x, short y, short z, short w)
        {
            Delegates.glVertexAttrib4sARB.Invoke(index, x, y, z, w);
        }
        /// <summary>
        /// Same four-short call routed through the separate glVertexAttrib4sNV delegate. All values
        /// pass by value, so there is no pinning.
        /// </summary>
        public static void VertexAttrib4sNV(uint index, short x, short y, short z, short w)
        {
            Delegates.glVertexAttrib4sNV.Invoke(index, x, y, z, w);
        }
        public static void VertexAttrib4sv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4sv.Invoke(index, v);
        }
        /// <summary>
        /// The four shorts are read as plain values, so {1, 2, 3, 4} sets the attribute at index to
        /// (1.0, 2.0, 3.0, 4.0).
        /// </summary>
        public static void VertexAttrib4sv(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4sv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4svARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4svARB.Invoke(index, v);
        }
        public static void VertexAttrib4svARB(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4svARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// The pin lasts only for this call, like the other immediate array overloads. The array
        /// needs at least four shorts.
        /// </summary>
        public static void VertexAttrib4svNV(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4svNV.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4svNV(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4svNV.Invoke(index, v);
        }
        /// <summary>
        /// Passes the four bytes by value to glVertexAttrib4ubNV. Nothing is pinned and
        /// arrayPointerPins is not touched.
        /// </summary>
        public static void VertexAttrib4ubNV(uint index, byte x, byte y, byte z, byte w)
        {
            Delegates.glVertexAttrib4ubNV.Invoke(index, x, y, z, w);
        }
        /// <summary>
        /// Unlike Nubv, the core ubv call does not normalize, so a byte of 255 arrives as 255.0,
        /// not 1.0.
        /// </summary>
        public static void VertexAttrib4ubv(uint index, byte[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4ubv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4ubv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4ubv.Invoke(index, v);
        }
        public static void VertexAttrib4ubvARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4ubvARB.Invoke(index, v);
        }
        public static void VertexAttrib4ubvARB(uint index, byte[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4ubvARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Byte array overload for the NV entry point. It is pinned for the call only and needs
        /// four elements.
        /// </summary>
        public static void VertexAttrib4ubvNV(uint index, byte[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4ubvNV.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4ubvNV(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4ubvNV.Invoke(index, v);
        }
        /// <summary>
        /// uint values convert to float without scaling, so large values lose precision. 16777217
        /// arrives as 16777216.0 because a float keeps a 24-bit significand.
        /// </summary>
        public static void VertexAttrib4uiv(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4uiv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4uiv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4uiv.Invoke(index, v);
        }
        public static void VertexAttrib4uivARB(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4uivARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4uivARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4uivARB.Invoke(index, v);
        }
        public static void VertexAttrib4usv(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4usv.Invoke(index, v);
        }
        /// <summary>
        /// The short array is read as unsigned shorts and is not normalized, so a stored -1 arrives
        /// as 65535.0.
        /// </summary>
        public static void VertexAttrib4usv(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4usv.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4usvARB(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttrib4usvARB.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttrib4usvARB(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttrib4usvARB.Invoke(index, v);
        }
        /// <summary>
        /// Takes a buffer name and an offset instead of an address, so the data stays in a buffer
        /// object. Nothing is pinned or recorded in arrayPointerPins, and normalized travels as an
        /// int flag.
        /// </summary>
        public static void VertexAttribArrayObjectATI(uint index, int size, int type, int normalized, int stride, uint buffer, uint offset)
        {
            Delegates.glVertexAttribArrayObjectATI.Invoke(index, size, type, normalized, stride, buffer, offset);
        }
        public static void VertexAttribI1iEXT(uint index, int x)
        {
            Delegates.glVertexAttribI1iEXT.Invoke(index, x);
        }
        public static void VertexAttribI1ivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI1ivEXT.Invoke(index, v);
        }
        /// <summary>
        /// Only v[0] is read, so the array needs at least one element.
        /// </summary>
        public static void VertexAttribI1ivEXT(uint index, int[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI1ivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI1uiEXT(uint index, uint x)
        {
            Delegates.glVertexAttribI1uiEXT.Invoke(index, x);
        }
        public static void VertexAttribI1uivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI1uivEXT.Invoke(index, v);
        }
        public static void VertexAttribI1uivEXT(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI1uivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Two-component integer call. The missing components become 0 and 1, so (5, 6) sets (5, 6,
        /// 0, 1).
        /// </summary>
        public static void VertexAttribI2iEXT(uint index, int x, int y)
        {
            Delegates.glVertexAttribI2iEXT.Invoke(index, x, y);
        }
        public static void VertexAttribI2ivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI2ivEXT.Invoke(index, v);
        }
        public static void VertexAttribI2ivEXT(uint index, int[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI2ivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI2uiEXT(uint index, uint x, uint y)
        {
            Delegates.glVertexAttribI2uiEXT.Invoke(index, x, y);
        }
        public static void VertexAttribI2uivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI2uivEXT.Invoke(index, v);
        }
        /// <summary>
        /// Reads two uints from the pinned array. The pin is freed when the call returns.
        /// </summary>
        public static void VertexAttribI2uivEXT(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI2uivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Three-component integer call. w is filled with 1, so (1, 2, 3) sets (1, 2, 3, 1).
        /// </summary>
        public static void VertexAttribI3iEXT(uint index, int x, int y, int z)
        {
            Delegates.glVertexAttribI3iEXT.Invoke(index, x, y, z);
        }
        public static void VertexAttribI3ivEXT(uint index, int[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI3ivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI3ivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI3ivEXT.Invoke(index, v);
        }
        public static void VertexAttribI3uiEXT(uint index, uint x, uint y, uint z)
        {
            Delegates.glVertexAttribI3uiEXT.Invoke(index, x, y, z);
        }
        public static void VertexAttribI3uivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI3uivEXT.Invoke(index, v);
        }
        public static void VertexAttribI3uivEXT(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI3uivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// The bytes are read signed and stay integers, so 200 in the array arrives as -56 and 0xFF
        /// as -1.
        /// </summary>
        public static void VertexAttribI4bvEXT(uint index, byte[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI4bvEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI4bvEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI4bvEXT.Invoke(index, v);
        }
        public static void VertexAttribI4iEXT(uint index, int x, int y, int z, int w)
        {
            Delegates.glVertexAttribI4iEXT.Invoke(index, x, y, z, w);
        }
        public static void VertexAttribI4ivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI4ivEXT.Invoke(index, v);
        }
        public static void VertexAttribI4ivEXT(uint index, int[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI4ivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI4svEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI4svEXT.Invoke(index, v);
        }
        public static void VertexAttribI4svEXT(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI4svEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI4ubvEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI4ubvEXT.Invoke(index, v);
        }
        /// <summary>
        /// The same kind of byte array is read unsigned here, so 200 stays 200 and 0xFF is 255.
        /// </summary>
        public static void VertexAttribI4ubvEXT(uint index, byte[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI4ubvEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Passed by value with no float conversion, so uint.MaxValue arrives as exactly
        /// 4294967295.
        /// </summary>
        public static void VertexAttribI4uiEXT(uint index, uint x, uint y, uint z, uint w)
        {
            Delegates.glVertexAttribI4uiEXT.Invoke(index, x, y, z, w);
        }
        public static void VertexAttribI4uivEXT(uint index, uint[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI4uivEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI4uivEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI4uivEXT.Invoke(index, v);
        }
        /// <summary>
        /// The short array is handed to the unsigned-short call, so a stored -1 arrives as the
        /// integer 65535.
        /// </summary>
        public static void VertexAttribI4usvEXT(uint index, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribI4usvEXT.Invoke(index, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribI4usvEXT(uint index, System.IntPtr v)
        {
            Delegates.glVertexAttribI4usvEXT.Invoke(index, v);
        }
        /// <summary>
        /// Unlike the immediate array overloads, this pin outlives the call. The catch frees it
        /// only when the native call throws. On success, KeepArrayPointerPin stores it under
        /// "attrib" + index, for example "attrib3" for index 3. There is no normalized argument
        /// because integer types stay integers.
        /// </summary>
        public static void VertexAttribIPointerEXT(uint index, int size, int type, int stride, object pointer)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(pointer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribIPointerEXT.Invoke(index, size, type, stride, handle.AddrOfPinnedObject());
            }
            catch
            {
                // Freeing and rethrowing keeps a failed call from leaving behind a pin that
                // nothing would release. KeepArrayPointerPin is skipped, so any earlier pin for
                // this index stays in place.
                handle.Free();
                throw;
            }
            // This key is shared with VertexAttribPointer and VertexAttribPointerARB, so whichever
            // of the three runs last for an index replaces the others' pin.
            KeepArrayPointerPin("attrib" + index, handle);
        }
        /// <summary>
        /// When an array buffer is bound, pointer is a byte offset into it, so new IntPtr(12) means
        /// 12 bytes in. Otherwise the caller must keep the memory alive for later draws. This
        /// overload leaves arrayPointerPins untouched, so a pin stored earlier for this index stays
        /// held.
        /// </summary>
        public static void VertexAttribIPointerEXT(uint index, int size, int type, int stride, System.IntPtr pointer)
        {
            Delegates.glVertexAttribIPointerEXT.Invoke(index, size, type, stride, pointer);
        }
        /// <summary>
        /// Same contract as the IntPtr form of VertexAttribIPointerEXT, plus the normalized flag
        /// passed as an int. No pin is created, replaced or freed.
        /// </summary>
        public static void VertexAttribPointer(uint index, int size, int type, int normalized, int stride, System.IntPtr pointer)
        {
            Delegates.glVertexAttribPointer.Invoke(index, size, type, normalized, stride, pointer);
        }
        /// <summary>
        /// Pins of client arrays whose address GL records for later draw calls when no buffer is
        /// bound. Each pin is held until the next call that sets the same array.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, System.Runtime.InteropServices.GCHandle> arrayPointerPins = new System.Collections.Generic.Dictionary<string, System.Runtime.InteropServices.GCHandle>();
        /// <summary>
        /// Swaps the stored pin for a key, freeing the previous pin first, so each key holds at
        /// most one live pin. The lock serializes concurrent callers of the static map. For
        /// example, index 2 with array A stores A under "attrib2", and a later call with array B
        /// frees A and stores B.
        /// </summary>
        private static void KeepArrayPointerPin(string array, System.Runtime.InteropServices.GCHandle handle)
        {
            lock (arrayPointerPins)
            {
                System.Runtime.InteropServices.GCHandle previous;
                // A first call for a key finds nothing and simply stores. Passing the same array
                // twice also works: the new handle was allocated before the old one is freed, so
                // the array stays pinned throughout.
                if (arrayPointerPins.TryGetValue(array, out previous))
                {
                    previous.Free();
                }
                // The indexer adds or overwrites. After a replacement, the old handle is both
                // freed and gone from the map.
                arrayPointerPins[array] = handle;
            }
        }
        /// <summary>
        /// The pin is held until the next call for the same index, because GL records the address
        /// for later draw calls when no array buffer is bound. A struct passed
        /// here is boxed, and the box is what gets pinned. Alloc throws ArgumentException for an
        /// object that holds references.
        /// </summary>
        public static void VertexAttribPointer(uint index, int size, int type, int normalized, int stride, object pointer)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(pointer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                // normalized is passed as an int unchanged. For an array, AddrOfPinnedObject
                // yields the address of element 0, which GL records as the start of the attribute
                // data.
                Delegates.glVertexAttribPointer.Invoke(index, size, type, normalized, stride, handle.AddrOfPinnedObject());
            }
            catch
            {
                handle.Free();
                throw;
            }
            // Runs only after the native call succeeded, so the map holds just those pins GL
            // actually recorded.
            KeepArrayPointerPin("attrib" + index, handle);
        }
        /// <summary>
        /// IntPtr form of the ARB call. The caller keeps the memory valid, and no pin bookkeeping
        /// happens.
        /// </summary>
        public static void VertexAttribPointerARB(uint index, int size, int type, int normalized, int stride, System.IntPtr pointer)
        {
            Delegates.glVertexAttribPointerARB.Invoke(index, size, type, normalized, stride, pointer);
        }
        /// <summary>
        /// Behaves like the object overload of VertexAttribPointer but calls the ARB delegate. Both
        /// store under "attrib" + index, so they replace each other's pins.
        /// </summary>
        public static void VertexAttribPointerARB(uint index, int size, int type, int normalized, int stride, object pointer)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(pointer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribPointerARB.Invoke(index, size, type, normalized, stride, handle.AddrOfPinnedObject());
            }
            catch
            {
                handle.Free();
                throw;
            }
            KeepArrayPointerPin("attrib" + index, handle);
        }
        /// <summary>
        /// fsize is passed through as the component count. The pin is held until the next call
        /// for the same index.
        /// </summary>
        public static void VertexAttribPointerNV(uint index, int fsize, int type, int stride, object pointer)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(pointer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribPointerNV.Invoke(index, fsize, type, stride, handle.AddrOfPinnedObject());
            }
            catch
            {
                handle.Free();
                throw;
            }
            // The "attribNV" prefix is a separate key space. A call for index 2 stores "attribNV2"
            // and never frees a pin held under "attrib2", and the reverse holds too.
            KeepArrayPointerPin("attribNV" + index, handle);
        }
        /// <summary>
        /// IntPtr form of the NV pointer call. It neither stores nor frees any entry in
        /// arrayPointerPins.
        /// </summary>
        public static void VertexAttribPointerNV(uint index, int fsize, int type, int stride, System.IntPtr pointer)
        {
            Delegates.glVertexAttribPointerNV.Invoke(index, fsize, type, stride, pointer);
        }
        /// <summary>
        /// These plural calls set count consecutive attributes starting at index from one packed
        /// array. v therefore needs count times the component count; a count of 4 here reads four
        /// doubles and sets attributes index through index + 3.
        /// </summary>
        public static void VertexAttribs1dvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs1dvNV.Invoke(index, count, v);
        }
        public static void VertexAttribs1dvNV(uint index, int count, double[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs1dvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs1fvNV(uint index, int count, float[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs1fvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs1fvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs1fvNV.Invoke(index, count, v);
        }
        /// <summary>
        /// The shorts carry raw half-float bit patterns, not integer values, so storing the integer
        /// 1 does not produce 1.0. n plays the role that count plays in the other plural calls.
        /// </summary>
        public static void VertexAttribs1hvNV(uint index, int n, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs1hvNV.Invoke(index, n, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs1hvNV(uint index, int n, System.IntPtr v)
        {
            Delegates.glVertexAttribs1hvNV.Invoke(index, n, v);
        }
        /// <summary>
        /// Sets count single-component attributes from count shorts. The pin is freed after the
        /// call.
        /// </summary>
        public static void VertexAttribs1svNV(uint index, int count, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs1svNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs1svNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs1svNV.Invoke(index, count, v);
        }
        /// <summary>
        /// Reads two doubles per attribute, so VertexAttribs2dvNV(1, 3, v) needs six doubles and
        /// sets attributes 1, 2 and 3.
        /// </summary>
        public static void VertexAttribs2dvNV(uint index, int count, double[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs2dvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs2dvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs2dvNV.Invoke(index, count, v);
        }
        public static void VertexAttribs2fvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs2fvNV.Invoke(index, count, v);
        }
        public static void VertexAttribs2fvNV(uint index, int count, float[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs2fvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Two half-float bit patterns per attribute, so n = 3 reads six shorts.
        /// </summary>
        public static void VertexAttribs2hvNV(uint index, int n, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs2hvNV.Invoke(index, n, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs2hvNV(uint index, int n, System.IntPtr v)
        {
            Delegates.glVertexAttribs2hvNV.Invoke(index, n, v);
        }
        public static void VertexAttribs2svNV(uint index, int count, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs2svNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs2svNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs2svNV.Invoke(index, count, v);
        }
        public static void VertexAttribs3dvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs3dvNV.Invoke(index, count, v);
        }
        public static void VertexAttribs3dvNV(uint index, int count, double[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs3dvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Three floats per attribute, so a count of 4 reads twelve floats and sets attributes
        /// index through index + 3.
        /// </summary>
        public static void VertexAttribs3fvNV(uint index, int count, float[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs3fvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs3fvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs3fvNV.Invoke(index, count, v);
        }
        public static void VertexAttribs3hvNV(uint index, int n, System.IntPtr v)
        {
            Delegates.glVertexAttribs3hvNV.Invoke(index, n, v);
        }
        public static void VertexAttribs3hvNV(uint index, int n, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs3hvNV.Invoke(index, n, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Three shorts per attribute are read from the pinned array, so the array must hold count
        /// × 3 elements.
        /// </summary>
        public static void VertexAttribs3svNV(uint index, int count, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs3svNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs3svNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs3svNV.Invoke(index, count, v);
        }
        /// <summary>
        /// Four doubles per attribute, so a count of 2 reads eight doubles and sets index and index
        /// + 1.
        /// </summary>
        public static void VertexAttribs4dvNV(uint index, int count, double[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs4dvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        public static void VertexAttribs4dvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs4dvNV.Invoke(index, count, v);
        }
        public static void VertexAttribs4fvNV(uint index, int count, System.IntPtr v)
        {
            Delegates.glVertexAttribs4fvNV.Invoke(index, count, v);
        }
        /// <summary>
        /// Four floats per attribute are read from the pinned array. The array length is not
        /// checked against count × 4.
        /// </summary>
        public static void VertexAttribs4fvNV(uint index, int count, float[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs4fvNV.Invoke(index, count, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// Four half-float bit patterns per attribute, so n = 2 reads eight shorts and sets two
        /// consecutive attributes.
        /// </summary>
        public static void VertexAttribs4hvNV(uint index, int n, short[] v)
        {
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(v, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                Delegates.glVertexAttribs4hvNV.Invoke(index, n, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
        /// <summary>
        /// The caller's memory must hold n × 4 shorts of half-float bits. Nothing is pinned.
        /// </summary>
        public static void VertexAttribs4hvNV(uint index, int n, System.IntPtr v)
        {
            Delegates.glVertexAttribs4hvNV.Invoke(index, n, v);
        }
    }
}
