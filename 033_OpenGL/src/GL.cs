/*
 * Exposes OpenGL and vendor-extension entry points as static C# methods, each of which calls the
 * matching Delegates.gl* entry with its arguments unchanged. Buffer parameters usually come as a
 * pair of overloads. An IntPtr overload passes the caller's native address straight through. A
 * managed-array overload pins the array with GCHandle, hands GL the address of its first element,
 * and unpins it in finally once the call returns. The vertex-array setters that take an Object
 * differ: GL keeps reading their memory at later draws, so their pin is released here only if the
 * native call throws. Otherwise the handle is passed to KeepArrayPointerPin under a named key.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace OpenGL
{
    public static partial class GL
    {
        /// <summary>
        /// GL receives only an address and no length, so data must already hold every Int32 that
        /// the query for value writes. This wrapper never resizes or checks the array.
        /// </summary>
        public static void GetVariantIntegervEXT(UInt32 id, Int32 value, Int32[] data)
        {
            // Alloc runs before the try, so if pinning throws there is no handle yet and the
            // finally block never tries to free one that does not exist.
            GCHandle hData = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                // The pinned address stays fixed for the whole native call, so the garbage
                // collector cannot move data while GL is writing into it.
                Delegates.glGetVariantIntegervEXT(id, value, hData.AddrOfPinnedObject());
            }
            finally
            {
                // Freeing in finally unpins the array even when the delegate throws. A handle that
                // was never freed would keep the array fixed and uncollectable for as long as the
                // process runs.
                hData.Free();
            }
        }

        /// <summary>
        /// The IntPtr is passed by value, so GL writes into whatever memory it points at. The
        /// caller must keep that memory valid and unmoved for the call. [In, Out] on a plain C#
        /// method parameter does not change what is sent.
        /// </summary>
        public static void GetVariantPointervEXT(UInt32 id, Int32 value, [In, Out] IntPtr data)
        {
            Delegates.glGetVariantPointervEXT(id, value, data);
        }

        /// <summary>
        /// Each IntPtr element is pointer-sized on the running platform, so GL can store one native
        /// address per slot. The values read back are raw addresses, not managed references.
        /// </summary>
        public static void GetVariantPointervEXT(UInt32 id, Int32 value, IntPtr[] data)
        {
            GCHandle hData = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVariantPointervEXT(id, value, hData.AddrOfPinnedObject());
            }
            finally
            {
                hData.Free();
            }
        }

        /// <summary>
        /// The name goes to the delegate as a managed string and the Int32 location comes back
        /// unchanged. A name GL does not find therefore reaches the caller as whatever value GL
        /// reports for it, with no exception here.
        /// </summary>
        public static Int32 GetVaryingLocationNV(UInt32 program, string name)
        {
            return Delegates.glGetVaryingLocationNV(program, name);
        }

        public static void GetVertexAttribArrayObjectfvATI(UInt32 index, Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribArrayObjectfvATI(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void GetVertexAttribArrayObjectfvATI(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribArrayObjectfvATI(index, pname, @params);
        }

        /// <summary>
        /// This is the Int32 counterpart of the fv overload above, using the same pin, call and
        /// free sequence on an Int32 array.
        /// </summary>
        public static void GetVertexAttribArrayObjectivATI(UInt32 index, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribArrayObjectivATI(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void GetVertexAttribArrayObjectivATI(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribArrayObjectivATI(index, pname, @params);
        }

        /// <summary>
        /// Each Double element is 8 bytes. A query that returns four components, such as the
        /// current attribute value, needs at least four elements, which is 32 bytes of pinned
        /// storage.
        /// </summary>
        public static void GetVertexAttribdv(UInt32 index, Int32 pname, Double[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribdv(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// The caller supplies unmanaged or already pinned memory. For example,
        /// Marshal.AllocHGlobal(4 * sizeof(double)) allocates the 32 bytes a four-component query
        /// needs, and the caller frees it afterwards.
        /// </summary>
        public static void GetVertexAttribdv(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribdv(index, pname, @params);
        }

        /// <summary>
        /// This forwards to the separate ARB-suffixed delegate. Its pointer and buffer-size rules
        /// match GetVertexAttribdv.
        /// </summary>
        public static void GetVertexAttribdvARB(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribdvARB(index, pname, @params);
        }

        /// <summary>
        /// This uses the same pinning sequence as GetVertexAttribdv, routed to the ARB delegate.
        /// The array is unpinned as soon as the call returns, so it can be reused or resized freely
        /// afterwards.
        /// </summary>
        public static void GetVertexAttribdvARB(UInt32 index, Int32 pname, Double[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribdvARB(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void GetVertexAttribdvNV(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribdvNV(index, pname, @params);
        }

        public static void GetVertexAttribdvNV(UInt32 index, Int32 pname, Double[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribdvNV(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// Single results take 4 bytes each, so a four-component query fills 16 bytes of the pinned
        /// array.
        /// </summary>
        public static void GetVertexAttribfv(UInt32 index, Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribfv(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void GetVertexAttribfv(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribfv(index, pname, @params);
        }

        /// <summary>
        /// This is the ARB variant of GetVertexAttribfv, using the same pin-call-free order.
        /// </summary>
        public static void GetVertexAttribfvARB(UInt32 index, Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribfvARB(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void GetVertexAttribfvARB(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribfvARB(index, pname, @params);
        }

        /// <summary>
        /// The caller-owned memory must hold every Single written for pname.
        /// </summary>
        public static void GetVertexAttribfvNV(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribfvNV(index, pname, @params);
        }

        /// <summary>
        /// This is the NV variant of the Single query. Its pin lasts only for this one call.
        /// </summary>
        public static void GetVertexAttribfvNV(UInt32 index, Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribfvNV(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// The Iiv and Iuiv pairs differ only in the element type they expose, Int32 versus UInt32.
        /// Both pass the same kind of address to GL.
        /// </summary>
        public static void GetVertexAttribIivEXT(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribIivEXT(index, pname, @params);
        }

        public static void GetVertexAttribIivEXT(UInt32 index, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribIivEXT(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void GetVertexAttribIuivEXT(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribIuivEXT(index, pname, @params);
        }

        /// <summary>
        /// A UInt32 array is pinned here, so values above Int32.MaxValue come back without sign
        /// reinterpretation on the C# side.
        /// </summary>
        public static void GetVertexAttribIuivEXT(UInt32 index, Int32 pname, UInt32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribIuivEXT(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// This passes the caller's address straight to the core entry point with no pin or copy.
        /// </summary>
        public static void GetVertexAttribiv(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribiv(index, pname, @params);
        }

        public static void GetVertexAttribiv(UInt32 index, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribiv(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// This is the ARB-suffixed IntPtr form, forwarded unchanged.
        /// </summary>
        public static void GetVertexAttribivARB(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribivARB(index, pname, @params);
        }

        /// <summary>
        /// This is the ARB array form, following the same pin, call and free pattern as
        /// GetVertexAttribiv.
        /// </summary>
        public static void GetVertexAttribivARB(UInt32 index, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribivARB(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// This is the NV-suffixed IntPtr form, forwarded unchanged.
        /// </summary>
        public static void GetVertexAttribivNV(UInt32 index, Int32 pname, [In, Out] IntPtr @params)
        {
            Delegates.glGetVertexAttribivNV(index, pname, @params);
        }

        /// <summary>
        /// This is the NV array form. The array is unpinned in finally even if the call fails.
        /// </summary>
        public static void GetVertexAttribivNV(UInt32 index, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribivNV(index, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// GL writes one native address into the memory pointer refers to. That memory must hold at
        /// least one pointer-sized value: 8 bytes in a 64-bit process and 4 in a 32-bit one.
        /// </summary>
        public static void GetVertexAttribPointerv(UInt32 index, Int32 pname, [In, Out] IntPtr pointer)
        {
            Delegates.glGetVertexAttribPointerv(index, pname, pointer);
        }

        /// <summary>
        /// pointer[0] receives the address GL reports. The array itself is pinned only for the
        /// duration of this query.
        /// </summary>
        public static void GetVertexAttribPointerv(UInt32 index, Int32 pname, IntPtr[] pointer)
        {
            GCHandle hPointer = GCHandle.Alloc(pointer, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribPointerv(index, pname, hPointer.AddrOfPinnedObject());
            }
            finally
            {
                hPointer.Free();
            }
        }

        /// <summary>
        /// This is the ARB variant of the pointer query, with the same pointer-sized slot
        /// requirement per element.
        /// </summary>
        public static void GetVertexAttribPointervARB(UInt32 index, Int32 pname, IntPtr[] pointer)
        {
            GCHandle hPointer = GCHandle.Alloc(pointer, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribPointervARB(index, pname, hPointer.AddrOfPinnedObject());
            }
            finally
            {
                hPointer.Free();
            }
        }

        public static void GetVertexAttribPointervARB(UInt32 index, Int32 pname, [In, Out] IntPtr pointer)
        {
            Delegates.glGetVertexAttribPointervARB(index, pname, pointer);
        }

        /// <summary>
        /// This is the NV variant, forwarded unchanged. The caller keeps the target memory valid
        /// for the call.
        /// </summary>
        public static void GetVertexAttribPointervNV(UInt32 index, Int32 pname, [In, Out] IntPtr pointer)
        {
            Delegates.glGetVertexAttribPointervNV(index, pname, pointer);
        }

        /// <summary>
        /// This pins the IntPtr array just long enough for the NV delegate to write an address into
        /// it.
        /// </summary>
        public static void GetVertexAttribPointervNV(UInt32 index, Int32 pname, IntPtr[] pointer)
        {
            GCHandle hPointer = GCHandle.Alloc(pointer, GCHandleType.Pinned);

            try
            {
                Delegates.glGetVertexAttribPointervNV(index, pname, hPointer.AddrOfPinnedObject());
            }
            finally
            {
                hPointer.Free();
            }
        }

        /// <summary>
        /// The eight GlobalAlphaFactor*SUN methods differ only in the scalar type they take. Each
        /// forwards its value with no range check or conversion here.
        /// </summary>
        public static void GlobalAlphaFactorbSUN(Byte factor)
        {
            Delegates.glGlobalAlphaFactorbSUN(factor);
        }

        public static void GlobalAlphaFactordSUN(Double factor)
        {
            Delegates.glGlobalAlphaFactordSUN(factor);
        }

        public static void GlobalAlphaFactorfSUN(Single factor)
        {
            Delegates.glGlobalAlphaFactorfSUN(factor);
        }

        public static void GlobalAlphaFactoriSUN(Int32 factor)
        {
            Delegates.glGlobalAlphaFactoriSUN(factor);
        }

        public static void GlobalAlphaFactorsSUN(Int16 factor)
        {
            Delegates.glGlobalAlphaFactorsSUN(factor);
        }

        public static void GlobalAlphaFactorubSUN(Byte factor)
        {
            Delegates.glGlobalAlphaFactorubSUN(factor);
        }

        public static void GlobalAlphaFactoruiSUN(UInt32 factor)
        {
            Delegates.glGlobalAlphaFactoruiSUN(factor);
        }

        /// <summary>
        /// An unsigned 16-bit value above 32767 has to be passed as its wrapped Int16. For example,
        /// 65535 becomes unchecked((short)65535) = -1, and the same 16 bits reach the delegate.
        /// </summary>
        public static void GlobalAlphaFactorusSUN(Int16 factor)
        {
            Delegates.glGlobalAlphaFactorusSUN(factor);
        }

        /// <summary>
        /// target and mode are GL enum values carried as Int32. Nothing here validates them, so an
        /// invalid pair is never turned into a C# exception by this wrapper.
        /// </summary>
        public static void Hint(Int32 target, Int32 mode)
        {
            Delegates.glHint(target, mode);
        }

        public static void HintPGI(Int32 target, Int32 mode)
        {
            Delegates.glHintPGI(target, mode);
        }

        /// <summary>
        /// width, internalformat and sink are forwarded as given. sink is a GL boolean carried as
        /// Int32, so callers pass 0 or 1.
        /// </summary>
        public static void Histogram(Int32 target, Int32 width, Int32 internalformat, Int32 sink)
        {
            Delegates.glHistogram(target, width, internalformat, sink);
        }

        public static void HistogramEXT(Int32 target, Int32 width, Int32 internalformat, Int32 sink)
        {
            Delegates.glHistogramEXT(target, width, internalformat, sink);
        }

        /// <summary>
        /// Pinning an arbitrary Object works only for blittable values or arrays of them.
        /// GCHandle.Alloc throws ArgumentException for anything else before the try starts, so no
        /// handle is left behind. This pin lasts only for the call.
        /// </summary>
        public static void IglooInterfaceSGIX(Int32 pname, Object @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glIglooInterfaceSGIX(pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void IglooInterfaceSGIX(Int32 pname, IntPtr @params)
        {
            Delegates.glIglooInterfaceSGIX(pname, @params);
        }

        /// <summary>
        /// The scalar form passes one value directly. The array and IntPtr forms below pass an
        /// address that GL reads during the call, so the array can be reused as soon as the call
        /// returns.
        /// </summary>
        public static void ImageTransformParameterfHP(Int32 target, Int32 pname, Single param)
        {
            Delegates.glImageTransformParameterfHP(target, pname, param);
        }

        /// <summary>
        /// The pinned Single array is released in finally right after GL reads it, which is enough
        /// for a setter that does not keep the address.
        /// </summary>
        public static void ImageTransformParameterfvHP(Int32 target, Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glImageTransformParameterfvHP(target, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void ImageTransformParameterfvHP(Int32 target, Int32 pname, IntPtr @params)
        {
            Delegates.glImageTransformParameterfvHP(target, pname, @params);
        }

        public static void ImageTransformParameteriHP(Int32 target, Int32 pname, Int32 param)
        {
            Delegates.glImageTransformParameteriHP(target, pname, param);
        }

        public static void ImageTransformParameterivHP(Int32 target, Int32 pname, IntPtr @params)
        {
            Delegates.glImageTransformParameterivHP(target, pname, @params);
        }

        /// <summary>
        /// This is the Int32 setter counterpart, following the same pin-call-free order as
        /// ImageTransformParameterfvHP.
        /// </summary>
        public static void ImageTransformParameterivHP(Int32 target, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glImageTransformParameterivHP(target, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// The Index* scalar methods set one color index value. Their v forms read a single element
        /// through an address, so c must contain at least one element.
        /// </summary>
        public static void Indexd(Double c)
        {
            Delegates.glIndexd(c);
        }

        /// <summary>
        /// Only the first Double of c is relevant. The array is pinned only while the delegate
        /// reads it.
        /// </summary>
        public static void Indexdv(Double[] c)
        {
            GCHandle hC = GCHandle.Alloc(c, GCHandleType.Pinned);

            try
            {
                Delegates.glIndexdv(hC.AddrOfPinnedObject());
            }
            finally
            {
                hC.Free();
            }
        }

        public static void Indexdv(IntPtr c)
        {
            Delegates.glIndexdv(c);
        }

        public static void Indexf(Single c)
        {
            Delegates.glIndexf(c);
        }

        public static void IndexFuncEXT(Int32 func, Single @ref)
        {
            Delegates.glIndexFuncEXT(func, @ref);
        }

        /// <summary>
        /// This is the Single array form. It pins c for the call and frees it in finally.
        /// </summary>
        public static void Indexfv(Single[] c)
        {
            GCHandle hC = GCHandle.Alloc(c, GCHandleType.Pinned);

            try
            {
                Delegates.glIndexfv(hC.AddrOfPinnedObject());
            }
            finally
            {
                hC.Free();
            }
        }

        public static void Indexfv(IntPtr c)
        {
            Delegates.glIndexfv(c);
        }

        public static void Indexi(Int32 c)
        {
            Delegates.glIndexi(c);
        }

        /// <summary>
        /// This is the Int32 array form, using the same one-element read and short-lived pin.
        /// </summary>
        public static void Indexiv(Int32[] c)
        {
            GCHandle hC = GCHandle.Alloc(c, GCHandleType.Pinned);

            try
            {
                Delegates.glIndexiv(hC.AddrOfPinnedObject());
            }
            finally
            {
                hC.Free();
            }
        }

        public static void Indexiv(IntPtr c)
        {
            Delegates.glIndexiv(c);
        }

        /// <summary>
        /// mask is a bit mask over index bits. For example, 0x0F lets later writes change only the
        /// low four bits of each stored index.
        /// </summary>
        public static void IndexMask(UInt32 mask)
        {
            Delegates.glIndexMask(mask);
        }

        public static void IndexMaterialEXT(Int32 face, Int32 mode)
        {
            Delegates.glIndexMaterialEXT(face, mode);
        }

        /// <summary>
        /// GL stores this address and reads through it at later draw calls. The memory behind the
        /// IntPtr must stay valid until the index array is replaced, and this overload takes no pin
        /// of its own.
        /// </summary>
        public static void IndexPointer(Int32 type, Int32 stride, IntPtr pointer)
        {
            Delegates.glIndexPointer(type, stride, pointer);
        }

        /// <summary>
        /// Unlike the query wrappers, this does not free the handle on success. The pinned handle
        /// stays alive and is passed to KeepArrayPointerPin with the key "index".
        /// </summary>
        public static void IndexPointer(Int32 type, Int32 stride, Object pointer)
        {
            GCHandle hPointer = GCHandle.Alloc(pointer, GCHandleType.Pinned);

            try
            {
                // The pin is held until the next call that sets the index array, because GL reads
                // through this address at later draw calls.
                Delegates.glIndexPointer(type, stride, hPointer.AddrOfPinnedObject());
            }
            catch
            {
                // If the native call throws, the handle never reaches KeepArrayPointerPin. It is
                // released here and the original exception is rethrown unchanged by the bare
                // throw.
                hPointer.Free();
                throw;
            }
            // This call sits outside the try, so an exception thrown from it does not reach the
            // catch above.
            KeepArrayPointerPin("index", hPointer);
        }

        public static void IndexPointerEXT(Int32 type, Int32 stride, Int32 count, IntPtr pointer)
        {
            Delegates.glIndexPointerEXT(type, stride, count, pointer);
        }

        /// <summary>
        /// This passes the same "index" key as IndexPointer. count is forwarded unchanged and not
        /// compared with the size of pointer.
        /// </summary>
        public static void IndexPointerEXT(Int32 type, Int32 stride, Int32 count, Object pointer)
        {
            GCHandle hPointer = GCHandle.Alloc(pointer, GCHandleType.Pinned);

            try
            {
                Delegates.glIndexPointerEXT(type, stride, count, hPointer.AddrOfPinnedObject());
            }
            catch
            {
                hPointer.Free();
                throw;
            }
            KeepArrayPointerPin("index", hPointer);
        }

        /// <summary>
        /// Only the array of IntPtr values is pinned, under the key "indexList". The memory each
        /// element points to is not pinned by this method and must stay valid by other means.
        /// </summary>
        public static void IndexPointerListIBM(Int32 type, Int32 stride, IntPtr[] pointer, Int32 ptrstride)
        {
            GCHandle hPointer = GCHandle.Alloc(pointer, GCHandleType.Pinned);

            try
            {
                Delegates.glIndexPointerListIBM(type, stride, hPointer.AddrOfPinnedObject(), ptrstride);
            }
            catch
            {
                hPointer.Free();
                throw;
            }
            KeepArrayPointerPin("indexList", hPointer);
        }

        /// <summary>
        /// The caller-owned list of pointers, and everything it refers to, must outlive the draws
        /// that use it.
        /// </summary>
        public static void IndexPointerListIBM(Int32 type, Int32 stride, IntPtr pointer, Int32 ptrstride)
        {
            Delegates.glIndexPointerListIBM(type, stride, pointer, ptrstride);
        }

        public static void Indexs(Int16 c)
        {
            Delegates.glIndexs(c);
        }

        /// <summary>
        /// This pins a one-element-or-longer Int16 array for the duration of the read.
        /// </summary>
        public static void Indexsv(Int16[] c)
        {
            GCHandle hC = GCHandle.Alloc(c, GCHandleType.Pinned);

            try
            {
                Delegates.glIndexsv(hC.AddrOfPinnedObject());
            }
            finally
            {
                hC.Free();
            }
        }

        public static void Indexsv(IntPtr c)
        {
            Delegates.glIndexsv(c);
        }

        public static void Indexub(Byte c)
        {
            Delegates.glIndexub(c);
        }

        /// <summary>
        /// This pins a byte array for the duration of the read. Only its first element is the index
        /// value.
        /// </summary>
        public static void Indexubv(byte[] c)
        {
            GCHandle hC = GCHandle.Alloc(c, GCHandleType.Pinned);

            try
            {
                Delegates.glIndexubv(hC.AddrOfPinnedObject());
            }
            finally
            {
                hC.Free();
            }
        }

        public static void Indexubv(IntPtr c)
        {
            Delegates.glIndexubv(c);
        }

        public static void InitNames()
        {
            Delegates.glInitNames();
        }

        public static void InsertComponentEXT(UInt32 res, UInt32 src, UInt32 num)
        {
            Delegates.glInsertComponentEXT(res, src, num);
        }

        /// <summary>
        /// size is forwarded separately from buffer and is never derived from the memory behind it.
        /// </summary>
        public static void InstrumentsBufferSGIX(Int32 size, [In, Out] IntPtr buffer)
        {
            Delegates.glInstrumentsBufferSGIX(size, buffer);
        }

        /// <summary>
        /// Nothing here compares size with buffer.Length. A caller keeps size within the number of
        /// Int32 elements in buffer. The pin is released when this call returns.
        /// </summary>
        public static void InstrumentsBufferSGIX(Int32 size, Int32[] buffer)
        {
            GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            try
            {
                Delegates.glInstrumentsBufferSGIX(size, hBuffer.AddrOfPinnedObject());
            }
            finally
            {
                hBuffer.Free();
            }
        }

        /// <summary>
        /// The address is kept by GL for later draws. The caller must keep the memory behind the
        /// IntPtr valid and unmoved while it is in use.
        /// </summary>
        public static void InterleavedArrays(Int32 format, Int32 stride, IntPtr pointer)
        {
            Delegates.glInterleavedArrays(format, stride, pointer);
        }

        /// <summary>
        /// In the layout chosen by format, several arrays share one buffer, so a single pin kept
        /// under the key "interleaved" covers all of them.
        /// </summary>
        public static void InterleavedArrays(Int32 format, Int32 stride, Object pointer)
        {
            GCHandle hPointer = GCHandle.Alloc(pointer, GCHandleType.Pinned);

            try
            {
                Delegates.glInterleavedArrays(format, stride, hPointer.AddrOfPinnedObject());
            }
            catch
            {
                hPointer.Free();
                throw;
            }
            // This follows the same hand-off as IndexPointer but uses its own key, so it does not
            // share a slot with the "index" pins.
            KeepArrayPointerPin("interleaved", hPointer);
        }

        /// <summary>
        /// Each Is* wrapper returns the GL boolean result as Int32. To convert it to bool, test
        /// against 0 rather than comparing to 1.
        /// </summary>
        public static Int32 IsAsyncMarkerSGIX(UInt32 marker)
        {
            return Delegates.glIsAsyncMarkerSGIX(marker);
        }

        public static Int32 IsBuffer(UInt32 buffer)
        {
            return Delegates.glIsBuffer(buffer);
        }

        public static Int32 IsBufferARB(UInt32 buffer)
        {
            return Delegates.glIsBufferARB(buffer);
        }

        public static Int32 IsEnabled(Int32 cap)
        {
            return Delegates.glIsEnabled(cap);
        }

        /// <summary>
        /// index selects which indexed slot of target is tested. The result follows the same zero
        /// or nonzero convention.
        /// </summary>
        public static Int32 IsEnabledIndexedEXT(Int32 target, UInt32 index)
        {
            return Delegates.glIsEnabledIndexedEXT(target, index);
        }

        public static Int32 IsFenceAPPLE(UInt32 fence)
        {
            return Delegates.glIsFenceAPPLE(fence);
        }

        public static Int32 IsFenceNV(UInt32 fence)
        {
            return Delegates.glIsFenceNV(fence);
        }

        public static Int32 IsFramebufferEXT(UInt32 framebuffer)
        {
            return Delegates.glIsFramebufferEXT(framebuffer);
        }

        public static Int32 IsList(UInt32 list)
        {
            return Delegates.glIsList(list);
        }

        public static Int32 IsObjectBufferATI(UInt32 buffer)
        {
            return Delegates.glIsObjectBufferATI(buffer);
        }

        public static Int32 IsOcclusionQueryNV(UInt32 id)
        {
            return Delegates.glIsOcclusionQueryNV(id);
        }

        public static Int32 IsProgram(UInt32 program)
        {
            return Delegates.glIsProgram(program);
        }

        public static Int32 IsProgramARB(UInt32 program)
        {
            return Delegates.glIsProgramARB(program);
        }

        public static Int32 IsProgramNV(UInt32 id)
        {
            return Delegates.glIsProgramNV(id);
        }

        public static Int32 IsQuery(UInt32 id)
        {
            return Delegates.glIsQuery(id);
        }

        public static Int32 IsQueryARB(UInt32 id)
        {
            return Delegates.glIsQueryARB(id);
        }

        public static Int32 IsRenderbufferEXT(UInt32 renderbuffer)
        {
            return Delegates.glIsRenderbufferEXT(renderbuffer);
        }

        public static Int32 IsShader(UInt32 shader)
        {
            return Delegates.glIsShader(shader);
        }

        public static Int32 IsTexture(UInt32 texture)
        {
            return Delegates.glIsTexture(texture);
        }

        public static Int32 IsTextureEXT(UInt32 texture)
        {
            return Delegates.glIsTextureEXT(texture);
        }

        public static Int32 IsVariantEnabledEXT(UInt32 id, Int32 cap)
        {
            return Delegates.glIsVariantEnabledEXT(id, cap);
        }

        public static Int32 IsVertexArrayAPPLE(UInt32 array)
        {
            return Delegates.glIsVertexArrayAPPLE(array);
        }

        /// <summary>
        /// This forwards pname and param unchanged as Int32 values.
        /// </summary>
        public static void LightEnviSGIX(Int32 pname, Int32 param)
        {
            Delegates.glLightEnviSGIX(pname, param);
        }

        public static void Lightf(Int32 light, Int32 pname, Single param)
        {
            Delegates.glLightf(light, pname, param);
        }

        /// <summary>
        /// GL reads a number of floats that depends on pname, for example four for a position or a
        /// color and three for a spot direction. params must be at least that long.
        /// </summary>
        public static void Lightfv(Int32 light, Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glLightfv(light, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void Lightfv(Int32 light, Int32 pname, IntPtr @params)
        {
            Delegates.glLightfv(light, pname, @params);
        }

        public static void Lighti(Int32 light, Int32 pname, Int32 param)
        {
            Delegates.glLighti(light, pname, param);
        }

        /// <summary>
        /// The caller-owned memory must hold as many Int32 values as pname requires for the
        /// duration of the call.
        /// </summary>
        public static void Lightiv(Int32 light, Int32 pname, IntPtr @params)
        {
            Delegates.glLightiv(light, pname, @params);
        }

        public static void Lightiv(Int32 light, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glLightiv(light, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void LightModelf(Int32 pname, Single param)
        {
            Delegates.glLightModelf(pname, param);
        }

        /// <summary>
        /// The pinned Single array is read during the call and unpinned right after, so the same
        /// array can be refilled for the next pname.
        /// </summary>
        public static void LightModelfv(Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glLightModelfv(pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void LightModelfv(Int32 pname, IntPtr @params)
        {
            Delegates.glLightModelfv(pname, @params);
        }

        public static void LightModeli(Int32 pname, Int32 param)
        {
            Delegates.glLightModeli(pname, param);
        }

        public static void LightModeliv(Int32 pname, IntPtr @params)
        {
            Delegates.glLightModeliv(pname, @params);
        }

        /// <summary>
        /// This is the Int32 form of the light-model setter, using the same pin, call and free
        /// order.
        /// </summary>
        public static void LightModeliv(Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glLightModeliv(pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        /// <summary>
        /// pattern is a 16-bit mask read bit by bit. Values with bit 15 set need an unchecked cast,
        /// for example unchecked((short)0xF0F0) = -3856.
        /// </summary>
        public static void LineStipple(Int32 factor, Int16 pattern)
        {
            Delegates.glLineStipple(factor, pattern);
        }

        public static void LineWidth(Single width)
        {
            Delegates.glLineWidth(width);
        }

        /// <summary>
        /// This takes the program handle as UInt32. The ARB form below takes its handle as Int32
        /// instead.
        /// </summary>
        public static void LinkProgram(UInt32 program)
        {
            Delegates.glLinkProgram(program);
        }

        public static void LinkProgramARB(Int32 programObj)
        {
            Delegates.glLinkProgramARB(programObj);
        }

        public static void ListBase(UInt32 @base)
        {
            Delegates.glListBase(@base);
        }

        public static void ListParameterfSGIX(UInt32 list, Int32 pname, Single param)
        {
            Delegates.glListParameterfSGIX(list, pname, param);
        }

        /// <summary>
        /// The caller's IntPtr goes straight through, and GL reads pname-dependent Single values
        /// from it during the call.
        /// </summary>
        public static void ListParameterfvSGIX(UInt32 list, Int32 pname, IntPtr @params)
        {
            Delegates.glListParameterfvSGIX(list, pname, @params);
        }

        /// <summary>
        /// This pins params, passes its first-element address for list, and unpins it whether or
        /// not the call succeeds.
        /// </summary>
        public static void ListParameterfvSGIX(UInt32 list, Int32 pname, Single[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glListParameterfvSGIX(list, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void ListParameteriSGIX(UInt32 list, Int32 pname, Int32 param)
        {
            Delegates.glListParameteriSGIX(list, pname, param);
        }

        public static void ListParameterivSGIX(UInt32 list, Int32 pname, IntPtr @params)
        {
            Delegates.glListParameterivSGIX(list, pname, @params);
        }

        /// <summary>
        /// This is the Int32 array form of the list parameter setter, following the same
        /// short-lived pin.
        /// </summary>
        public static void ListParameterivSGIX(UInt32 list, Int32 pname, Int32[] @params)
        {
            GCHandle hParams = GCHandle.Alloc(@params, GCHandleType.Pinned);

            try
            {
                Delegates.glListParameterivSGIX(list, pname, hParams.AddrOfPinnedObject());
            }
            finally
            {
                hParams.Free();
            }
        }

        public static void LoadIdentity()
        {
            Delegates.glLoadIdentity();
        }

        public static void LoadIdentityDeformationMapSGIX(Int32 mask)
        {
            Delegates.glLoadIdentityDeformationMapSGIX(mask);
        }

        /// <summary>
        /// GL reads 16 doubles in column-major order, which is 128 bytes, so m must hold at least
        /// 16 elements. The pin ends once they are read.
        /// </summary>
        public static void LoadMatrixd(Double[] m)
        {
            GCHandle hM = GCHandle.Alloc(m, GCHandleType.Pinned);

            try
            {
                Delegates.glLoadMatrixd(hM.AddrOfPinnedObject());
            }
            finally
            {
                hM.Free();
            }
        }

        public static void LoadMatrixd(IntPtr m)
        {
            Delegates.glLoadMatrixd(m);
        }

        public static void LoadMatrixf(IntPtr m)
        {
            Delegates.glLoadMatrixf(m);
        }

        /// <summary>
        /// This is the Single version: 16 floats, which is 64 bytes, read from the pinned array in
        /// column-major order.
        /// </summary>
        public static void LoadMatrixf(Single[] m)
        {
            GCHandle hM = GCHandle.Alloc(m, GCHandleType.Pinned);

            try
            {
                Delegates.glLoadMatrixf(hM.AddrOfPinnedObject());
            }
            finally
            {
                hM.Free();
            }
        }

        public static void LoadName(UInt32 name)
        {
            Delegates.glLoadName(name);
        }

        /// <summary>
        /// len is the byte count GL reads from program, and it is not derived from program.Length
        /// here. For a 200-byte program text, pass 200 and an array of at least 200 bytes.
        /// </summary>
        public static void LoadProgramNV(Int32 target, UInt32 id, Int32 len, Byte[] program)
        {
            GCHandle hProgram = GCHandle.Alloc(program, GCHandleType.Pinned);

            try
            {
                Delegates.glLoadProgramNV(target, id, len, hProgram.AddrOfPinnedObject());
            }
            finally
            {
                hProgram.Free();
            }
        }

        public static void LoadProgramNV(Int32 target, UInt32 id, Int32 len, IntPtr program)
        {
            Delegates.glLoadProgramNV(target, id, len, program);
        }

        public static void LoadTransposeMatrixd(IntPtr m)
        {
            Delegates.glLoadTransposeMatrixd(m);
        }

        /// <summary>
        /// This reads the same 16 doubles as LoadMatrixd, but in row-major order, so the x
        /// translation sits at element 3 instead of element 12.
        /// </summary>
        public static void LoadTransposeMatrixd(Double[] m)
        {
            GCHandle hM = GCHandle.Alloc(m, GCHandleType.Pinned);

            try
            {
                Delegates.glLoadTransposeMatrixd(hM.AddrOfPinnedObject());
            }
            finally
            {
                hM.Free();
            }
        }

        /// <summary>
        /// This ARB form has only an IntPtr overload. The caller pins or allocates the 16 doubles
        /// itself.
        /// </summary>
        public static void LoadTransposeMatrixdARB(IntPtr m)
        {
            Delegates.glLoadTransposeMatrixdARB(m);
        }
    }
}
