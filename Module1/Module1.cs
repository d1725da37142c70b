/*
 * Runtime support and utility code for a mixed managed and native module: module start-up and
 * unload bookkeeping, a lock object kept alive through a GCHandle, a JSON tree parser and builder,
 * MD5 buffering, a Parcel byte buffer, red-black tree helpers and UTF-8/UTF-16 conversion. Most
 * structures are native records reached by fixed byte offsets, with 32-bit pointers stored as
 * ints, so every method touching a record must agree on its offsets. Loading runs Initialize,
 * which counts the domain in AllDomainsCount before LanguageSupportInitialize; unloading goes
 * through DomainUnload or Cleanup, which decrement it and call DefaultDomainUninitialize when it
 * reaches zero. JSON parsing enters at cJSON_ParseWithOpts and descends through ParseValue, with
 * ParseArray and ParseObject calling ParseValue for each element and recording a failing position
 * in ParseErrorPtr. The Lock helpers expect LockAddRef or LockInitialize to have created the lock
 * before LockEnter or LockExit are used.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Node = std._Tree_nod._Node;

internal partial class Module1
{
	/// <summary>
	/// Set to 1 by the first DomainUnload that gets past its Interlocked.Exchange, so later unload
	/// events skip the exit callbacks; InitUninitialized puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int Uninitialized;

	/// <summary>
	/// Progress state reset to 0 by InitInitializedVtables; the other Progress.State fields below
	/// follow the same pattern, each with its own Init method.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedVtables;

	/// <summary>
	/// Cleared to false by InitIsDefaultDomain.
	/// </summary>
	[FixedAddressValueType]
	internal static bool IsDefaultDomain;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedNative;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so an unload that arrives before initialization
	/// has completed runs no exit callbacks.
	/// </summary>
	[FixedAddressValueType]
	internal static int Initialized;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedPerProcess;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitializedPerAppDomain;

	/// <summary>
	/// Capacity of the per-domain exit list in entries; _initatexit_app_domain sets it to 32, which
	/// is how many 4-byte entries fit in the 128-byte block it allocates.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the per-domain exit list, stored in the encoded form returned by _encode_pointer
	/// rather than as a raw address.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End of the filled part of the per-domain exit list; starting equal to the begin pointer
	/// means the list holds no entries yet.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw value of the GCHandle that keeps the lock object alive; null means no handle is stored,
	/// and LockGet turns a non-null value back into a GCHandle.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* LockHandle;

	/// <summary>
	/// Number of LockAddRef calls not yet matched by LockRemoveRef or LockRelease; the call that
	/// brings it to 0 destroys the lock.
	/// </summary>
	[FixedAddressValueType]
	internal static int LockRefCount;

	/// <summary>
	/// No body is given here; MethodImplOptions.Unmanaged marks the implementation as native code,
	/// and PreserveSig keeps the native signature exactly as written.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _getFiberPtrId();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int code);

	/// <summary>
	/// Same native-implementation pattern as _getFiberPtrId, with no arguments and no result.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint milliseconds);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string message, Exception innerException);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string message);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void NativeValidate();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void RegisterModuleUninitializer(EventHandler handler);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern std.locale.facet* FacetDecref(std.locale.facet* self);

	/// <summary>
	/// Copy-assigns one native string into another and returns the target; the overload further
	/// down assigns from a C string instead.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern std.basic_string* StringAssign(std.basic_string* self, std.basic_string* _Right);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void StringDestroy(std.basic_string* self);

	/// <summary>
	/// Returns the string's character buffer; LogicErrorWhat and RuntimeErrorWhat use it to expose
	/// an exception's message.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* StringCStr(std.basic_string* self);

	/// <summary>
	/// Native allocation used by FacRegister for its 8-byte list nodes; a managed overload taking a
	/// placement argument appears further down and allocates nothing.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint size);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* memory);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DeleteArray(void* memory);

	/// <summary>
	/// LockitAcquire and LockitRelease take the same kind value and are used as a pair; _Fac_tidy_m
	/// calls them around its list walk with kind 0.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void LockitAcquire(int kind);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void LockitRelease(int kind);

	/// <summary>
	/// Copy-constructs a native exception from another; two further overloads below build one from
	/// a message pointer or with no argument.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern std.exception* ExceptionConstruct(std.exception* self, std.exception* other);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ExceptionDestroy(std.exception* self);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void abort();

	/// <summary>
	/// The begin pointers that _initatexit_m and _initatexit_app_domain store come from this call,
	/// so they are held in encoded form.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _encode_pointer(void* pointer);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _decode_pointer(void* pointer);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _encoded_null();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* pointers);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strcat(sbyte* _Dest, sbyte* _Source);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int atol(sbyte* str);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int strcmp(sbyte* _Str1, sbyte* _Str2);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* memset(void* _Dst, int _Val, uint _Size);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strcpy(sbyte* _Dest, sbyte* _Source);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* NativeStrStr(sbyte* _Str, sbyte* _SubStr);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint strlen(sbyte* str);

	/// <summary>
	/// Buffers returned by substr and the Transform helpers come from this allocator, so callers
	/// release them with free.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* malloc(uint size);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void free(void* memory);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double fabs(double value);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double floor(double value);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int tolower(int c);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strchr(sbyte* str, int c);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double pow(double x, double y);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int strncmp(sbyte* _Str1, sbyte* _Str2, uint _MaxCount);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* memcpy(void* _Dst, void* _Src, uint _Size);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern long _time64(long* time);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ioctlsocket(uint s, int cmd, uint* argp);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int connect(uint s, sockaddr* name, int namelen);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern tm* _localtime64(long* time);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* inet_ntoa(in_addr address);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* realloc(void* memory, uint size);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int regexec(re_pattern_buffer* pComp, sbyte* s, uint nmatch, regmatch_t* arr, int eflags);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int select(int nfds, fd_set* readfds, fd_set* writefds, fd_set* exceptfds, timeval* timeout);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern ushort htons(ushort hostshort);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void regfree(re_pattern_buffer* preg);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int clock();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strncpy(sbyte* _Dest, sbyte* _Source, uint _Count);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int recv(uint s, sbyte* buf, int len, int flags);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int regcomp(re_pattern_buffer* pComp, sbyte* filter, int cflags);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint socket(int af, int type, int protocol);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int* _errno();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int atoi(sbyte* str);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __WSAFDIsSet(uint fd, fd_set* set);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int closesocket(uint s);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern hostent* gethostbyname(sbyte* name);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int send(uint s, sbyte* buf, int len, int flags);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* calloc(uint _NumOfElements, uint _SizeOfElements);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int getsockopt(uint s, int level, int optname, sbyte* optval, int* optlen);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int WSAStartup(ushort versionRequested, WSAData* data);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int system(sbyte* _Command);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern std.basic_string* StringAssign(std.basic_string* self, sbyte* _Right);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxDetectRethrow(void* exception);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* state, int rethrow);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxExceptionFilter(void* exception, void* type, int adjectives, void* buildObject);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _invalid_parameter_noinfo();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint wcslen(char* wcs);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* memchr(void* _Buf, int _Val, uint _MaxCount);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxRegisterExceptionObject(void* exception, void* storage);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* TypeInfoName(type_info* self, __type_info_node* node);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern std.exception* ExceptionConstruct(std.exception* self, sbyte** message);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern std.exception* ExceptionConstruct(std.exception* self);

	[DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* ExceptionWhat(std.exception* self);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strncat(sbyte* _Dest, sbyte* _Source, uint _Count);

	/// <summary>
	/// Called twice by the Transform helpers: first with a null output buffer to learn the needed
	/// size, then with the allocated buffer to fill it.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int MultiByteToWideChar(uint codePage, uint flags, sbyte* multiByteStr, int multiByteCount, char* wideCharStr, int wideCharCount);

	[DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int WideCharToMultiByte(uint codePage, uint flags, char* wideCharStr, int wideCharCount, sbyte* multiByteStr, int multiByteCount, sbyte* defaultChar, int* usedDefaultChar);

	/// <summary>
	/// Native array allocation used by UTF8toUTF16 and UTF16toUTF8 for their result buffers.
	/// </summary>
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* NewArray(uint size);

	/// <summary>
	/// uint.MaxValue in __native_dllmain_reason is the "not inside DllMain" marker; any other
	/// value, including 0, means a DllMain call is in progress.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInDllMain()
	{
		byte isSet;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			isSet = 0;
		}
		else
		{
			isSet = 1;
		}
		return isSet != 0;
	}

	/// <summary>
	/// True only for a reason value of 1; IsSafeForManagedCode treats this case as unsafe.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessAttach()
	{
		return (byte)((__native_dllmain_reason == 1) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// True only for a reason value of 0, which is a real reason and distinct from the
	/// uint.MaxValue marker that IsInDllMain tests.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessDetach()
	{
		return (byte)((__native_dllmain_reason == 0) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Same sentinel test as IsInDllMain, applied to __native_vcclrit_reason.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInVcclrit()
	{
		byte isSet;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			isSet = 0;
		}
		else
		{
			isSet = 1;
		}
		return isSet != 0;
	}

	/// <summary>
	/// Checks in order: outside DllMain is safe; inside DllMain with a vcclrit reason set is safe;
	/// otherwise it is safe only when the reason is neither 1 nor 0. For example, reason 1 with the
	/// vcclrit reason at uint.MaxValue gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		if (!IsInDllMain())
		{
			return true;
		}
		if (IsInVcclrit())
		{
			return true;
		}
		return !IsInProcessAttach() && !IsInProcessDetach();
	}

	/// <summary>
	/// Ignores cookie and returns 0; the KeepAlive call only touches a boxed constant.
	/// </summary>
	internal unsafe static int DoNothing(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when the default domain has per-process work that has not run, or has native work that
	/// has not run while native start-up is still in the uninitialized state; either condition
	/// alone is enough.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		if ((DefaultDomainHasPerProcess() && !DefaultDomainInitializedPerProcess) || (DefaultDomainHasNative() && !DefaultDomainInitializedNative && __native_startup_state == __enative_startup_state.__uninitialized))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uninitialization is needed exactly when the default domain has been entered.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsUninitialization()
	{
		return DefaultDomainEntered;
	}

	/// <summary>
	/// Each Init method in this group resets a single field to 0 or false and touches nothing else.
	/// </summary>
	internal static void InitInitialized()
	{
		Initialized = 0;
	}

	internal static void InitUninitialized()
	{
		Uninitialized = 0;
	}

	internal static void InitIsDefaultDomain()
	{
		IsDefaultDomain = false;
	}

	internal static void InitInitializedPerProcess()
	{
		InitializedPerProcess = (CrtImplementationDetails.Progress.State)0;
	}

	internal static void InitInitializedNative()
	{
		InitializedNative = (CrtImplementationDetails.Progress.State)0;
	}

	internal static void InitInitializedPerAppDomain()
	{
		InitializedPerAppDomain = (CrtImplementationDetails.Progress.State)0;
	}

	internal static void InitInitializedVtables()
	{
		InitializedVtables = (CrtImplementationDetails.Progress.State)0;
	}

	/// <summary>
	/// The message goes into the GC root before DefaultDomainInitialize runs, so a failure reported
	/// with GcRootGet afterwards describes this step.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		GcRootAssign((GcRoot*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		DefaultDomainInitialize();
	}

	/// <summary>
	/// Same message-first pattern as InitializeDefaultAppDomain, then registers DomainUnload as the
	/// handler for the module's unload event.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		GcRootAssign((GcRoot*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	/// <summary>
	/// Runs the per-domain exit callbacks; Cleanup calls it on the failed-load path.
	/// </summary>
	internal static void UninitializeAppDomain()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the process-wide exit callbacks before clearing the per-process flag. The runtime
	/// shutdown through _cexit and the reset of the native start-up state to 0 happen only when
	/// native initialization came from the cctor path; the native flag is cleared in either case.
	/// cookie is ignored and the result is always 0.
	/// </summary>
	internal unsafe static int UninitializeDefaultDomain(void* cookie)
	{
		_exit_callback();
		DefaultDomainInitializedPerProcess = false;
		if (DefaultDomainInitializedNativeFromCctor)
		{
			_cexit();
			__native_startup_state = (__enative_startup_state)0;
			DefaultDomainInitializedNativeFromCctor = false;
		}
		DefaultDomainInitializedNative = false;
		return 0;
	}

	/// <summary>
	/// Runs the per-domain exit callbacks at most once: the exchange lets only the first unload
	/// event through, and only after initialization finished. The call that brings AllDomainsCount to zero also
	/// calls DefaultDomainUninitialize.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		if (Initialized != 0 && Interlocked.Exchange(ref Uninitialized, 1) == 0)
		{
			// Decremented before the callbacks run, so the last domain is decided by this call's
			// own result: with two domains counted, the first unload sees 1 and leaves the default
			// domain alone, and the second sees 0 and uninitializes it.
			int remaining = Interlocked.Decrement(ref AllDomainsCount);
			_app_exit_callback();
			if (remaining == 0)
			{
				DefaultDomainUninitialize();
			}
		}
	}

	/// <summary>
	/// Undoes the AllDomainsCount increment made by Initialize when loading fails. A second failure
	/// during this cleanup is reported through ThrowNestedModuleLoadException together with
	/// innerException, so the original load error travels with it; a throw that is not an Exception
	/// passes null as the nested exception.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Cleanup(CrtImplementationDetails.LanguageSupport* languageSupport, Exception innerException)
	{
		try
		{
			// Whether this is the last domain is taken from the decrement itself, before the
			// per-domain callbacks run, so nothing those callbacks do can change the decision.
			bool isLast = Interlocked.Decrement(ref AllDomainsCount) == 0;
			UninitializeAppDomain();
			if (isLast)
			{
				DefaultDomainUninitialize();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// The increment of AllDomainsCount and the setting of flag sit in the finally of an empty try
	/// inside a constrained region, so a thread abort cannot land between them. flag then tells the
	/// catch blocks whether Cleanup must undo that increment.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Initialize(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// The generic load message is stored first, so a failure at any later step has text
			// for ThrowModuleLoadException even if no step replaced it.
			GcRootAssign((GcRoot*)languageSupport, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref AllDomainsCount);
				flag = true;
			}
			LanguageSupportInitialize(languageSupport);
		}
		catch (Exception ex)
		{
			// Cleanup runs only when the increment above happened; before it there is nothing to
			// undo.
			if (flag)
			{
				Cleanup(languageSupport, ex);
			}
			// The message is whatever text the GC root held when the failure occurred, so it
			// reflects the last step that stored one.
			ThrowModuleLoadException(GcRootGet((GcRoot*)languageSupport), ex);
		}
		catch
		{
			if (flag)
			{
				Cleanup(languageSupport, null);
			}
			ThrowModuleLoadException(GcRootGet((GcRoot*)languageSupport), (Exception)null);
		}
	}

	/// <summary>
	/// The start of languageSupport is treated as a GcRoot, so construction allocates the handle
	/// that later message assignments reuse.
	/// </summary>
	internal unsafe static CrtImplementationDetails.LanguageSupport* LanguageSupportConstruct(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		GcRootConstruct((GcRoot*)languageSupport);
		return languageSupport;
	}

	/// <summary>
	/// Frees that handle; GcRootAssign and GcRootGet must not be called on the same object
	/// afterwards.
	/// </summary>
	internal unsafe static void LanguageSupportDestruct(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		GcRootDestruct((GcRoot*)languageSupport);
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and keeps its value in the first 32-bit word of
	/// root. Every other GcRoot method rebuilds the GCHandle from that word, so the handle must
	/// stay allocated until GcRootDestruct.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GcRoot* GcRootConstruct(GcRoot* root)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)root = (int)intPtr.ToPointer();
		return root;
	}

	/// <summary>
	/// Frees the handle and zeroes the word so the freed handle value is not kept in the root.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void GcRootDestruct(GcRoot* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle handle = (GCHandle)intPtr;
		handle.Free();
		*(int*)root = 0;
	}

	/// <summary>
	/// Replaces the handle's target in place; no new handle is allocated, so repeated assignments
	/// reuse the same one.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GcRoot* GcRootAssign(GcRoot* root, string text)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle handle = (GCHandle)intPtr;
		handle.Target = text;
		return root;
	}

	/// <summary>
	/// Returns null until a string has been assigned, since GcRootConstruct allocates the handle
	/// with a null target.
	/// </summary>
	internal unsafe static string GcRootGet(GcRoot* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle handle = (GCHandle)intPtr;
		return (string)handle.Target;
	}

	/// <summary>
	/// Copies nothing from _Other and returns self unchanged.
	/// </summary>
	[SpecialName]
	internal unsafe static std._Container_base_aux* ContainerBaseAux(std._Container_base_aux* self, std._Container_base_aux* _Other)
	{
		return self;
	}

	/// <summary>
	/// The message string sits at byte offset 12 inside the exception object, and its character
	/// buffer is returned; RuntimeErrorWhat reads the same offset.
	/// </summary>
	internal unsafe static sbyte* LogicErrorWhat(std.logic_error* self)
	{
		return StringCStr((std.basic_string*)((sbyte*)self + 12));
	}

	internal unsafe static sbyte* RuntimeErrorWhat(std.runtime_error* self)
	{
		return StringCStr((std.basic_string*)((sbyte*)self + 12));
	}

	/// <summary>
	/// A non-zero result from the per-domain registration aborts the process instead of continuing
	/// without the exit callback.
	/// </summary>
	internal unsafe static void _AtModuleExit_m(delegate*<void> pf)
	{
		if (_atexit_m_appdomain(pf) != 0)
		{
			abort();
		}
	}

	/// <summary>
	/// The node is two 32-bit words: the next node at offset 0 and the facet at offset 4.
	/// FacRegister writes the same layout directly.
	/// </summary>
	internal unsafe static std._Fac_node* FacNodeConstruct(std._Fac_node* self, std._Fac_node* _Nextarg, std.locale.facet* _Facptrarg)
	{
		*(int*)self = (int)_Nextarg;
		*(int*)((sbyte*)self + 4) = (int)_Facptrarg;
		return self;
	}

	/// <summary>
	/// The lock is taken inside the finally of an empty try so the lock and flag change together,
	/// and the outer finally releases it only if it was taken. The loop pops nodes from the front
	/// until FacHead is null.
	/// </summary>
	internal unsafe static void _Fac_tidy_m()
	{
		bool flag = false;
		int lockKind = 0;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				LockitAcquire(lockKind);
				flag = true;
			}
			while (FacHead != null)
			{
				std._Fac_node* pNode = FacHead;
				// FacHead is advanced before the node is deleted, because the next pointer is read
				// from the node's first word.
				FacHead = (std._Fac_node*)*(int*)FacHead;
				FacNodeDelete(pNode, 1u);
			}
		}
		finally
		{
			if (flag)
			{
				LockitRelease(lockKind);
			}
		}
	}

	/// <summary>
	/// Bit 0 of __DeleteBehavior decides whether the memory itself is freed; the node is destroyed
	/// either way. The returned pointer must not be dereferenced once bit 0 was set.
	/// </summary>
	internal unsafe static void* FacNodeDelete(std._Fac_node* pNode, uint __DeleteBehavior)
	{
		FacNodeDestroy(pNode);
		if ((__DeleteBehavior & 1) != 0)
		{
			delete(pNode);
		}
		return pNode;
	}

	/// <summary>
	/// The exit cleanup is registered only while FacHead is null, so it is added once. Each new 8-byte
	/// node (next, facet) is pushed at the front.
	/// </summary>
	internal unsafe static void FacRegister(std.locale.facet* _Facptrarg)
	{
		if (FacHead == null)
		{
			_AtModuleExit_m((delegate*<void>)(&_Fac_tidy_m));
		}
		// FacHead is replaced only at the end, after the new node holds the old head in its first
		// word.
		std._Fac_node* ptr = (std._Fac_node*)@new(8u);
		bool flag = false;
		std._Fac_node* result;
		try
		{
			if (ptr != null)
			{
				*(int*)ptr = (int)FacHead;
				*(int*)((sbyte*)ptr + 4) = (int)_Facptrarg;
				result = ptr;
				flag = true;
			}
			else
			{
				result = null;
				flag = true;
			}
		}
		finally
		{
			// flag stays false only if something threw between allocation and the assignments, and
			// then the node is freed rather than left behind.
			if (!flag)
			{
				delete(ptr);
			}
		}
		FacHead = result;
	}

	[SpecialName]
	internal unsafe static std.bb* BbAssign(std.bb* self, std.bb* other)
	{
		return self;
	}

	/// <summary>
	/// Returns the stored handle boxed as a GCHandle, or null when LockHandle is null.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType LockGet()
	{
		if (LockHandle != null)
		{
			IntPtr intPtr = new IntPtr(LockHandle);
			return (ValueType)GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}

	[DebuggerStepThrough]
	internal unsafe static void LockSet(object value)
	{
		LockHandle = null;
		LockConstruct(value);
	}

	/// <summary>
	/// Reports whether LockObject currently yields an object.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LockIsInitialized()
	{
		byte isSet;
		if (LockObject() == null)
		{
			isSet = 0;
		}
		else
		{
			isSet = 1;
		}
		return isSet != 0;
	}

	/// <summary>
	/// The lock object is created on the first reference, with the count restarted at 0.
	/// LockRemoveRef and LockRelease each drop one reference, and whichever drops the last calls
	/// LockDestruct.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void LockAddRef()
	{
		if (!LockIsInitialized())
		{
			object value = new object();
			LockHandle = null;
			LockConstruct(value);
			LockRefCount = 0;
		}
		LockRefCount = LockRefCount + 1;
	}

	/// <summary>
	/// Same steps as LockRelease. Only the call that moves the count from 1 to 0 destroys the lock;
	/// a call with the count already at 0 leaves it at -1 and destroys nothing.
	/// </summary>
	[DebuggerStepThrough]
	internal static void LockRemoveRef()
	{
		LockRefCount = LockRefCount - 1;
		if (LockRefCount == 0)
		{
			LockDestruct();
		}
	}

	/// <summary>
	/// Requires the lock object to exist, since Monitor.Enter throws on null; LockTryEnter is the
	/// form that checks first.
	/// </summary>
	[DebuggerStepThrough]
	internal static void LockEnter()
	{
		Monitor.Enter(LockObject());
	}

	/// <summary>
	/// Must follow a LockEnter on the same thread, as Monitor.Exit throws when the thread does not
	/// hold the monitor.
	/// </summary>
	[DebuggerStepThrough]
	internal static void LockExit()
	{
		Monitor.Exit(LockObject());
	}

	/// <summary>
	/// Not a timed attempt: when the lock exists this blocks in Monitor.Enter until it is acquired.
	/// The result only says whether the lock existed and was entered.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LockTryEnter()
	{
		bool flag = false;
		if (LockIsInitialized())
		{
			Monitor.Enter(LockObject());
			flag = true;
		}
		return flag;
	}

	/// <summary>
	/// Exits only when the lock exists and returns whether it did; the calling thread must hold the
	/// monitor.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LockTryExit()
	{
		bool flag = false;
		if (LockIsInitialized())
		{
			Monitor.Exit(LockObject());
			flag = true;
		}
		return flag;
	}

	/// <summary>
	/// Adds one reference and reports whether the lock object exists afterwards; each call is meant
	/// to be balanced by LockRelease.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LockInitialize()
	{
		LockAddRef();
		return LockIsInitialized();
	}

	[DebuggerStepThrough]
	internal static void LockRelease()
	{
		LockRefCount = LockRefCount - 1;
		if (LockRefCount == 0)
		{
			LockDestruct();
		}
	}

	/// <summary>
	/// Allocates 128 bytes for 32 exit-function entries of 4 bytes each and stores the start in
	/// encoded form; begin and end start equal, meaning the list is empty. Returns 1 only when
	/// LockInitialize succeeded; otherwise nothing is allocated and 0 is returned.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (LockInitialize() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same allocation as _initatexit_m for the per-domain list, except the result is 1 whether or
	/// not LockInitialize succeeded.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (LockInitialize() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Handle of the module that declares ThisModule, used by ResolveMethod to look up tokens.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The function pointer's numeric value is treated as a metadata token, resolved in this
	/// module, and the method's native entry point is returned in its place.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	internal unsafe static sbyte* strstr(sbyte* _Str, sbyte* _SubStr)
	{
		return NativeStrStr(_Str, _SubStr);
	}

	/// <summary>
	/// Points into the text last given to the parser at the position where parsing failed;
	/// cJSON_ParseWithOpts clears it at the start of every call, so it only describes the latest
	/// parse.
	/// </summary>
	internal unsafe static sbyte* cJSON_GetErrorPtr()
	{
		return ParseErrorPtr;
	}

	/// <summary>
	/// Case-insensitive comparison. Two nulls compare equal; a single null gives 1 whichever side
	/// it is on. The loop stops at the first pair that differs after tolower, or returns 0 when
	/// both strings end together. For "Abc" against "abd" the third pair gives 'c' minus 'd', so
	/// -1.
	/// </summary>
	internal unsafe static int StrCaseCmp(sbyte* s1, sbyte* s2)
	{
		if (s1 == null)
		{
			return (s1 == s2) ? 0 : 1;
		}
		if (s2 == null)
		{
			return 1;
		}
		for (; tolower(*s1) == tolower(*s2); s1++, s2++)
		{
			if (*s1 == 0)
			{
				return 0;
			}
		}
		return tolower(*(byte*)s1) - tolower(*(byte*)s2);
	}

	/// <summary>
	/// Collects every digit into one integer-valued double, counts digits after the point as a
	/// negative scale, reads the exponent into subscale, and applies a single pow at the end.
	/// Tracing "-12.5e1": sign -1, value 125, scale -1, subscale 1, so -125 times 10 to the 0,
	/// which is -125.
	/// </summary>
	internal unsafe static sbyte* ParseNumber(cJSON* item, sbyte* num)
	{
		double value = 0.0;
		double scale = 0.0;
		int subscale = 0;
		int signsubscale = 1;
		double sign = 1.0;
		if (*num == 45)
		{
			sign = -1.0;
			num = num + 1;
		}
		// A leading zero is consumed on its own; digits after it are still read by the loop below,
		// so "012" yields 12 and "0" alone yields 0.
		if (*num == 48)
		{
			num = num + 1;
		}
		if (*num >= 49 && *num <= 57)
		{
			do
			{
				value = value * 10.0 + (sbyte)(*num - 48);
				num = num + 1;
			}
			while (*num >= 48 && *num <= 57);
		}
		// The point is consumed only when a digit follows it; for "5." parsing stops at the point
		// and the returned pointer is left on it.
		if (*num == 46 && *(num + 1) >= 48 && *(num + 1) <= 57)
		{
			num = num + 1;
			do
			{
				value = value * 10.0 + (sbyte)(*num - 48);
				num = num + 1;
				scale -= 1.0;
			}
			while (*num >= 48 && *num <= 57);
		}
		// The exponent sign is optional; an 'e' with no digits after it is still consumed and
		// contributes 10 to the 0.
		if (*num == 101 || *num == 69)
		{
			num = num + 1;
			if (*num == 43)
			{
				num = num + 1;
			}
			else if (*num == 45)
			{
				signsubscale = -1;
				num = num + 1;
			}
			while (*num >= 48 && *num <= 57)
			{
				subscale = subscale * 10 + (sbyte)(*num - 48);
				num = num + 1;
			}
		}
		// The result goes to three fields: the double at offset 24, its truncated integer at 20,
		// and type 3 at 12. The returned pointer is the first character not consumed.
		value = sign * value * pow(10.0, scale + (double)(subscale * signsubscale));
		*(double*)((IntPtr)item + 24).ToPointer() = value;
		*(int*)((IntPtr)item + 20).ToPointer() = (int)value;
		*(int*)((IntPtr)item + 12).ToPointer() = 3;
		return num;
	}

	/// <summary>
	/// Reads exactly four hex digits, most significant first, in either letter case; each digit is
	/// added and the total shifted left by 4 before the next. Any non-hex character returns 0,
	/// which is also the result for "0000". For "1aF3" the running total is 1, then 26, then 431,
	/// then 6899.
	/// </summary>
	internal unsafe static uint ParseHex4(sbyte* str)
	{
		uint num = 0u;
		if (*str >= 48 && *str <= 57)
		{
			num += (uint)(sbyte)(*str - 48);
		}
		else if (*str >= 65 && *str <= 70)
		{
			num += (uint)(sbyte)(*str + 10 - 65);
		}
		else
		{
			if (*str < 97 || *str > 102)
			{
				return 0u;
			}
			num += (uint)(sbyte)(*str + 10 - 97);
		}
		num <<= 4;
		str = str + 1;
		if (*str >= 48 && *str <= 57)
		{
			num += (uint)(sbyte)(*str - 48);
		}
		else if (*str >= 65 && *str <= 70)
		{
			num += (uint)(sbyte)(*str + 10 - 65);
		}
		else
		{
			if (*str < 97 || *str > 102)
			{
				return 0u;
			}
			num += (uint)(sbyte)(*str + 10 - 97);
		}
		num <<= 4;
		str = str + 1;
		if (*str >= 48 && *str <= 57)
		{
			num += (uint)(sbyte)(*str - 48);
		}
		else if (*str >= 65 && *str <= 70)
		{
			num += (uint)(sbyte)(*str + 10 - 65);
		}
		else
		{
			if (*str < 97 || *str > 102)
			{
				return 0u;
			}
			num += (uint)(sbyte)(*str + 10 - 97);
		}
		num <<= 4;
		str = str + 1;
		if (*str >= 48 && *str <= 57)
		{
			num += (uint)(sbyte)(*str - 48);
		}
		else if (*str >= 65 && *str <= 70)
		{
			num += (uint)(sbyte)(*str + 10 - 65);
		}
		else
		{
			if (*str < 97 || *str > 102)
			{
				return 0u;
			}
			num += (uint)(sbyte)(*str + 10 - 97);
		}
		return num;
	}

	/// <summary>
	/// Prints the item's own text value, stored as a pointer at offset 16.
	/// </summary>
	internal unsafe static sbyte* PrintString(cJSON* item)
	{
		return PrintStringPtr((sbyte*)*(int*)((IntPtr)item + 16).ToPointer());
	}

	/// <summary>
	/// Advances past any byte whose unsigned value is from 1 to 32. A null pointer comes back as
	/// null, which lets callers write Skip(ParseValue(...)) and test the combined result once.
	/// </summary>
	internal unsafe static sbyte* Skip(sbyte* @in)
	{
		while (@in != null && *@in != 0 && (byte)(*@in) <= 32)
		{
			@in = (sbyte*)((IntPtr)((void*)@in) + 1).ToPointer();
		}
		return @in;
	}

	/// <summary>
	/// Builds the tree under a fresh root, and any parse failure deletes the partial tree. With
	/// require_null_terminated set, anything other than whitespace after the value fails the parse.
	/// That position is stored in ParseErrorPtr, which cJSON_GetErrorPtr returns.
	/// </summary>
	internal unsafe static cJSON* cJSON_ParseWithOpts(sbyte* value, sbyte** return_parse_end, int require_null_terminated)
	{
		sbyte* end = (sbyte*)0;
		// The root item is allocated before parsing starts; if allocation fails the function
		// returns null without parsing.
		cJSON* c = NewItem();
		// ParseErrorPtr is cleared first, so a value left over from an earlier parse is not mistaken for this
		// one's.
		ParseErrorPtr = null;
		if (c != null)
		{
			end = ParseValue(c, Skip(value));
			if (end == null)
			{
				cJSON_Delete(c);
				return null;
			}
			// With the option off, text after the value is allowed and end is left pointing just
			// past the value.
			if (require_null_terminated != 0)
			{
				end = Skip(end);
				if (*end != 0)
				{
					cJSON_Delete(c);
					ParseErrorPtr = end;
					return null;
				}
			}
			// The end position is reported only on success; on every failure path the caller's
			// pointer keeps its old value.
			if (return_parse_end != null)
			{
				*(int*)return_parse_end = (int)end;
			}
			return c;
		}
		return null;
	}

	/// <summary>
	/// Accepts trailing text after the first value and does not report where parsing ended.
	/// </summary>
	internal unsafe static cJSON* cJSON_Parse(sbyte* value)
	{
		return cJSON_ParseWithOpts(value, null, 0);
	}

	/// <summary>
	/// The formatted and unformatted forms differ only in the last argument passed to PrintValue.
	/// </summary>
	internal unsafe static sbyte* cJSON_Print(cJSON* item)
	{
		return PrintValue(item, 0, 1);
	}

	/// <summary>
	/// Passes 0 as the last PrintValue argument where cJSON_Print passes 1.
	/// </summary>
	internal unsafe static sbyte* cJSON_PrintUnformatted(cJSON* item)
	{
		return PrintValue(item, 0, 0);
	}

	/// <summary>
	/// Items link through raw fields: next at offset 0, previous at 4, first child at 8. "[]"
	/// returns just past the bracket with no child. Each comma adds a new item after the current
	/// one, links it both ways, and parses the next value into it. On failure the items already
	/// linked stay attached to item, so deleting the root, as cJSON_ParseWithOpts does, frees them
	/// too.
	/// </summary>
	internal unsafe static sbyte* ParseArray(cJSON* item, sbyte* value)
	{
		if (*value != 91)
		{
			ParseErrorPtr = value;
			return null;
		}
		*(int*)((IntPtr)item + 12).ToPointer() = 5;
		// The array type 5 has just been stored at offset 12, before any element is parsed.
		value = Skip(value + 1);
		if (*value == 93)
		{
			return value + 1;
		}
		cJSON* child = NewItem();
		*(int*)((IntPtr)item + 8).ToPointer() = (int)child;
		// The new child is stored into offset 8 first, and the null check reads it back from
		// there.
		if (*(int*)((IntPtr)item + 8).ToPointer() == 0)
		{
			return null;
		}
		value = Skip(ParseValue(child, Skip(value)));
		if (value == null)
		{
			return null;
		}
		while (*value == 44)
		{
			cJSON* newItem = NewItem();
			if (newItem == null)
			{
				return null;
			}
			*(int*)child = (int)newItem;
			*(int*)((IntPtr)newItem + 4).ToPointer() = (int)child;
			// child now tracks the tail, so each new element is appended in text order.
			child = newItem;
			value = Skip(ParseValue(child, Skip(value + 1)));
			if (value == null)
			{
				return null;
			}
		}
		// After the last value the next non-space character must be ']'; for "[1 2]" parsing stops
		// at '2' and that position is recorded.
		if (*value == 93)
		{
			return value + 1;
		}
		ParseErrorPtr = value;
		return null;
	}

	/// <summary>
	/// Object members are parsed like array elements, except each member first has its key read as
	/// a string. For {"a":1} one child results, with key "a" at offset 32, type 3, and integer
	/// value 1.
	/// </summary>
	internal unsafe static sbyte* ParseObject(cJSON* item, sbyte* value)
	{
		cJSON* child;
		if (*value != 123)
		{
			ParseErrorPtr = value;
			return null;
		}
		*(int*)((IntPtr)item + 12).ToPointer() = 6;
		value = Skip(value + 1);
		if (*value == 125)
		{
			return value + 1;
		}
		child = NewItem();
		*(int*)((IntPtr)item + 8).ToPointer() = (int)child;
		if (*(int*)((IntPtr)item + 8).ToPointer() == 0)
		{
			return null;
		}
		// ParseString puts the text at offset 16; the two writes that follow move it to the key
		// field at 32 and clear 16, so ParseValue can store a string value there without
		// overwriting the key.
		value = Skip(ParseString(child, Skip(value)));
		if (value == null)
		{
			return null;
		}
		*(int*)((IntPtr)child + 32).ToPointer() = *(int*)((IntPtr)child + 16).ToPointer();
		*(int*)((IntPtr)child + 16).ToPointer() = 0;
		// A colon must separate key and value; otherwise the position of the unexpected character
		// is recorded.
		if (*value != 58)
		{
			ParseErrorPtr = value;
			return null;
		}
		value = Skip(ParseValue(child, Skip(value + 1)));
		if (value == null)
		{
			return null;
		}
		while (*value == 44)
		{
			cJSON* newItem = NewItem();
			if (newItem == null)
			{
				return null;
			}
			*(int*)child = (int)newItem;
			*(int*)((IntPtr)newItem + 4).ToPointer() = (int)child;
			child = newItem;
			// Same key handling as the first member: parse the string, move it to offset 32,
			// require a colon, then parse the value.
			value = Skip(ParseString(child, Skip(value + 1)));
			if (value == null)
			{
				return null;
			}
			*(int*)((IntPtr)child + 32).ToPointer() = *(int*)((IntPtr)child + 16).ToPointer();
			*(int*)((IntPtr)child + 16).ToPointer() = 0;
			if (*value != 58)
			{
				ParseErrorPtr = value;
				return null;
			}
			value = Skip(ParseValue(child, Skip(value + 1)));
			if (value == null)
			{
				return null;
			}
		}
		if (*value == 125)
		{
			return value + 1;
		}
		ParseErrorPtr = value;
		return null;
	}

	/// <summary>
	/// Counts by walking the sibling chain from the first child, so the cost grows with the number
	/// of elements; an item with no child gives 0.
	/// </summary>
	internal unsafe static int cJSON_GetArraySize(cJSON* array)
	{
		int num = 0;
		for (cJSON* ptr = (cJSON*)*(int*)((IntPtr)array + 8).ToPointer(); ptr != null; ptr = (cJSON*)*(int*)ptr)
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Zero-based walk along the sibling chain; an index past the end gives null, and a negative
	/// index returns the first child because the loop never runs.
	/// </summary>
	internal unsafe static cJSON* cJSON_GetArrayItem(cJSON* array, int item)
	{
		cJSON* ptr = (cJSON*)*(int*)((IntPtr)array + 8).ToPointer();
		while (ptr != null && item > 0)
		{
			item--;
			ptr = (cJSON*)*(int*)ptr;
		}
		return ptr;
	}

	/// <summary>
	/// Key lookup is case-insensitive through StrCaseCmp and returns the first matching child, so
	/// with duplicate keys the earlier one wins; null when none matches.
	/// </summary>
	internal unsafe static cJSON* cJSON_GetObjectItem(cJSON* @object, sbyte* @string)
	{
		cJSON* ptr = (cJSON*)*(int*)((IntPtr)@object + 8).ToPointer();
		while (ptr != null && StrCaseCmp((sbyte*)*(int*)((IntPtr)ptr + 32).ToPointer(), @string) != 0)
		{
			ptr = (cJSON*)*(int*)ptr;
		}
		return ptr;
	}

	/// <summary>
	/// Only sets prev's next and item's previous link; neither prev's old next nor item's own next
	/// is changed, so callers use it to append at the tail.
	/// </summary>
	internal unsafe static void SuffixObject(cJSON* prev, cJSON* item)
	{
		*(int*)prev = (int)item;
		*(int*)((IntPtr)item + 4).ToPointer() = (int)prev;
	}

	/// <summary>
	/// Copies all 40 bytes of item, so the reference shares item's child and string pointers; the
	/// key and both sibling links are then cleared and flag 0x100 is set in the type. Allocation
	/// failure returns null.
	/// </summary>
	internal unsafe static cJSON* CreateReference(cJSON* item)
	{
		cJSON* ptr = NewItem();
		if (ptr == null)
		{
			return null;
		}
		memcpy(ptr, item, 40u);
		*(int*)((IntPtr)ptr + 32).ToPointer() = 0;
		*(int*)((IntPtr)ptr + 12).ToPointer() = (*(int*)((IntPtr)ptr + 12).ToPointer() | 0x100);
		*(int*)((IntPtr)ptr + 4).ToPointer() = 0;
		*(int*)ptr = 0;
		return ptr;
	}

	/// <summary>
	/// A null item is ignored. An empty container takes item as its first child directly; otherwise
	/// the chain is walked to the tail, so each append costs a full walk. item's previous link is
	/// set only in the second case.
	/// </summary>
	internal unsafe static void cJSON_AddItemToArray(cJSON* array, cJSON* item)
	{
		cJSON* prev = (cJSON*)*(int*)((IntPtr)array + 8).ToPointer();
		if (item == null)
		{
			return;
		}
		if (prev == null)
		{
			*(int*)((IntPtr)array + 8).ToPointer() = (int)item;
			return;
		}
		while (prev != null && *(int*)prev != 0)
		{
			prev = (cJSON*)*(int*)prev;
		}
		SuffixObject(prev, item);
	}

	/// <summary>
	/// A failed CreateReference passes null, which cJSON_AddItemToArray ignores, so an allocation
	/// failure adds nothing and reports nothing.
	/// </summary>
	internal unsafe static void cJSON_AddItemReferenceToArray(cJSON* array, cJSON* item)
	{
		cJSON_AddItemToArray(array, CreateReference(item));
	}

	internal unsafe static void cJSON_AddItemReferenceToObject(cJSON* @object, sbyte* @string, cJSON* item)
	{
		cJSON_AddItemToObject(@object, @string, CreateReference(item));
	}

	internal unsafe static void cJSON_DeleteItemFromArray(cJSON* array, int which)
	{
		cJSON_Delete(cJSON_DetachItemFromArray(array, which));
	}

	/// <summary>
	/// Finds the first key match case-insensitively while counting its position, then detaches by
	/// that index; null when no key matches.
	/// </summary>
	internal unsafe static cJSON* cJSON_DetachItemFromObject(cJSON* @object, sbyte* @string)
	{
		int num = 0;
		cJSON* ptr = (cJSON*)*(int*)((IntPtr)@object + 8).ToPointer();
		while (ptr != null && StrCaseCmp((sbyte*)*(int*)((IntPtr)ptr + 32).ToPointer(), @string) != 0)
		{
			num++;
			ptr = (cJSON*)*(int*)ptr;
		}
		if (ptr != null)
		{
			return cJSON_DetachItemFromArray(@object, num);
		}
		return null;
	}

	/// <summary>
	/// A missing key detaches nothing, and the null result is what gets passed to cJSON_Delete.
	/// </summary>
	internal unsafe static void cJSON_DeleteItemFromObject(cJSON* @object, sbyte* @string)
	{
		cJSON_Delete(cJSON_DetachItemFromObject(@object, @string));
	}

	/// <summary>
	/// When the key is missing, nothing changes and the caller still owns newitem. Otherwise
	/// newitem receives its own copy of the key from StrDup.
	/// </summary>
	internal unsafe static void cJSON_ReplaceItemInObject(cJSON* @object, sbyte* @string, cJSON* newitem)
	{
		int num = 0;
		cJSON* ptr = (cJSON*)*(int*)((IntPtr)@object + 8).ToPointer();
		while (ptr != null && StrCaseCmp((sbyte*)*(int*)((IntPtr)ptr + 32).ToPointer(), @string) != 0)
		{
			num++;
			ptr = (cJSON*)*(int*)ptr;
		}
		// The key copy is made only after a match is found, and the replacement itself is done by
		// position through cJSON_ReplaceItemInArray.
		if (ptr != null)
		{
			*(int*)((IntPtr)newitem + 32).ToPointer() = (int)StrDup(@string);
			cJSON_ReplaceItemInArray(@object, num, newitem);
		}
	}

	/// <summary>
	/// The creators write a type code at offset 12: 0 false, 1 true, 2 null, 3 number, 4 string, 5
	/// array, 6 object. Each returns null when NewItem fails and writes nothing in that case.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateNull()
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = 2;
		}
		return ptr;
	}

	internal unsafe static cJSON* cJSON_CreateTrue()
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = 1;
		}
		return ptr;
	}

	internal unsafe static cJSON* cJSON_CreateFalse()
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = 0;
		}
		return ptr;
	}

	/// <summary>
	/// Any non-zero b produces a true item.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateBool(int b)
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = ((b != 0) ? 1 : 0);
		}
		return ptr;
	}

	/// <summary>
	/// Keeps both forms of the number: the double at 24 and its truncation toward zero at 20, so
	/// 2.9 stores 2 and -2.9 stores -2.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateNumber(double num)
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = 3;
			*(double*)((IntPtr)ptr + 24).ToPointer() = num;
			*(int*)((IntPtr)ptr + 20).ToPointer() = (int)num;
		}
		return ptr;
	}

	/// <summary>
	/// The string is copied with StrDup, so the caller keeps ownership of its own buffer.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateString(sbyte* @string)
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = 4;
			*(int*)((IntPtr)ptr + 16).ToPointer() = (int)StrDup(@string);
		}
		return ptr;
	}

	internal unsafe static cJSON* cJSON_CreateArray()
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = 5;
		}
		return ptr;
	}

	internal unsafe static cJSON* cJSON_CreateObject()
	{
		cJSON* ptr = NewItem();
		if (ptr != null)
		{
			*(int*)((IntPtr)ptr + 12).ToPointer() = 6;
		}
		return ptr;
	}

	/// <summary>
	/// Reads count ints at a 4-byte stride and appends one number item per value in order: the
	/// first goes into the child field at offset 8, later ones through SuffixObject after the
	/// previous one. A count of 0 or less yields an empty array.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateIntArray(int* numbers, int count)
	{
		cJSON* item = null;
		cJSON* prev = null;
		cJSON* array = cJSON_CreateArray();
		int i;
		for (i = 0; array != null && i < count; i++)
		{
			item = cJSON_CreateNumber(*(int*)((IntPtr)((void*)numbers) + i * 4).ToPointer());
			if (i == 0)
			{
				*(int*)((IntPtr)array + 8).ToPointer() = (int)item;
			}
			else
			{
				SuffixObject(prev, item);
			}
			prev = item;
		}
		return array;
	}

	/// <summary>
	/// Same build as cJSON_CreateIntArray, with each float widened to double before it is stored.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateFloatArray(float* numbers, int count)
	{
		cJSON* item = null;
		cJSON* prev = null;
		cJSON* array = cJSON_CreateArray();
		int i;
		for (i = 0; array != null && i < count; i++)
		{
			item = cJSON_CreateNumber(*(float*)((IntPtr)((void*)numbers) + i * 4).ToPointer());
			if (i == 0)
			{
				*(int*)((IntPtr)array + 8).ToPointer() = (int)item;
			}
			else
			{
				SuffixObject(prev, item);
			}
			prev = item;
		}
		return array;
	}

	/// <summary>
	/// Same build with an 8-byte stride for doubles.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateDoubleArray(double* numbers, int count)
	{
		cJSON* item = null;
		cJSON* prev = null;
		cJSON* array = cJSON_CreateArray();
		int i;
		for (i = 0; array != null && i < count; i++)
		{
			item = cJSON_CreateNumber(*(double*)((IntPtr)((void*)numbers) + i * 8).ToPointer());
			if (i == 0)
			{
				*(int*)((IntPtr)array + 8).ToPointer() = (int)item;
			}
			else
			{
				SuffixObject(prev, item);
			}
			prev = item;
		}
		return array;
	}

	/// <summary>
	/// Reads count string pointers at a 4-byte stride; each string is copied by cJSON_CreateString.
	/// </summary>
	internal unsafe static cJSON* cJSON_CreateStringArray(sbyte** strings, int count)
	{
		cJSON* item = null;
		cJSON* prev = null;
		cJSON* array = cJSON_CreateArray();
		int i;
		for (i = 0; array != null && i < count; i++)
		{
			item = cJSON_CreateString((sbyte*)*(int*)((IntPtr)((void*)strings) + i * 4).ToPointer());
			if (i == 0)
			{
				*(int*)((IntPtr)array + 8).ToPointer() = (int)item;
			}
			else
			{
				SuffixObject(prev, item);
			}
			prev = item;
		}
		return array;
	}

	/// <summary>
	/// Copies one item, and with recurse non-zero all its descendants, but never item's own
	/// siblings. Strings are duplicated, not shared; any allocation failure deletes the partial
	/// copy and returns null.
	/// </summary>
	internal unsafe static cJSON* cJSON_Duplicate(cJSON* item, int recurse)
	{
		cJSON* newitem = null;
		cJSON* nptr = null;
		if (item == null)
		{
			return null;
		}
		// After allocation the type is copied with bit 0x100 cleared, so a copy of a reference
		// made by CreateReference becomes an ordinary item holding its own strings; the integer
		// and double values are copied as they are.
		newitem = NewItem();
		if (newitem == null)
		{
			return null;
		}
		*(int*)((IntPtr)newitem + 12).ToPointer() = (*(int*)((IntPtr)item + 12).ToPointer() & -257);
		*(int*)((IntPtr)newitem + 20).ToPointer() = *(int*)((IntPtr)item + 20).ToPointer();
		*(double*)((IntPtr)newitem + 24).ToPointer() = *(double*)((IntPtr)item + 24).ToPointer();
		if (*(int*)((IntPtr)item + 16).ToPointer() != 0)
		{
			*(int*)((IntPtr)newitem + 16).ToPointer() = (int)StrDup((sbyte*)*(int*)((IntPtr)item + 16).ToPointer());
			if (*(int*)((IntPtr)newitem + 16).ToPointer() == 0)
			{
				cJSON_Delete(newitem);
				return null;
			}
		}
		if (*(int*)((IntPtr)item + 32).ToPointer() != 0)
		{
			*(int*)((IntPtr)newitem + 32).ToPointer() = (int)StrDup((sbyte*)*(int*)((IntPtr)item + 32).ToPointer());
			if (*(int*)((IntPtr)newitem + 32).ToPointer() == 0)
			{
				cJSON_Delete(newitem);
				return null;
			}
		}
		if (recurse == 0)
		{
			return newitem;
		}
		// Children are duplicated depth first and linked in their original order, with nptr
		// tracking the last copy made.
		for (cJSON* child = (cJSON*)*(int*)((IntPtr)item + 8).ToPointer(); child != null; child = (cJSON*)*(int*)child)
		{
			cJSON* newchild = cJSON_Duplicate(child, 1);
			if (newchild == null)
			{
				cJSON_Delete(newitem);
				return null;
			}
			if (nptr != null)
			{
				*(int*)nptr = (int)newchild;
				*(int*)((IntPtr)newchild + 4).ToPointer() = (int)nptr;
				nptr = newchild;
			}
			else
			{
				*(int*)((IntPtr)newitem + 8).ToPointer() = (int)newchild;
				nptr = newchild;
			}
		}
		return newitem;
	}

	/// <summary>
	/// Rewrites the text in place with a write pointer ptr that never passes the read pointer json.
	/// Spaces, tabs, carriage returns, newlines and both comment styles are dropped outside
	/// strings; inside a string a backslash copies the next character too, so an escaped quote does
	/// not end it. For { "a" : 1 } the result is {"a":1}.
	/// </summary>
	internal unsafe static void cJSON_Minify(sbyte* json)
	{
		sbyte* ptr = json;
		while (*json != 0)
		{
			if (*json == 32)
			{
				json = json + 1;
			}
			else if (*json == 9)
			{
				json = json + 1;
			}
			else if (*json == 13)
			{
				json = json + 1;
			}
			else if (*json == 10)
			{
				json = json + 1;
			}
			else if (*json == 47 && *(json + 1) == 47)
			{
				while (*json != 0 && *json != 10)
				{
					json = json + 1;
				}
			}
			else if (*json == 47 && *(json + 1) == 42)
			{
				// An unclosed block comment consumes the rest of the text.
				while (*json != 0 && (*json != 42 || *(json + 1) != 47))
				{
					json = json + 1;
				}
				if (*json != 0)
				{
					json = json + 2;
				}
			}
			else if (*json == 34)
			{
				*ptr = *json;
				ptr = ptr + 1;
				json = json + 1;
				while (*json != 0 && *json != 34)
				{
					if (*json == 92 && *(json + 1) != 0)
					{
						*ptr = *json;
						ptr = ptr + 1;
						json = json + 1;
					}
					*ptr = *json;
					ptr = ptr + 1;
					json = json + 1;
				}
				if (*json != 0)
				{
					*ptr = *json;
					ptr = ptr + 1;
					json = json + 1;
				}
			}
			else
			{
				*ptr = *json;
				ptr = ptr + 1;
				json = json + 1;
			}
		}
		*ptr = 0;
	}

	/// <summary>
	/// Returns null whatever URL is passed.
	/// </summary>
	internal unsafe static VideoInfo* getVideoList_cntv(sbyte* IqiyiUrl)
	{
		return null;
	}

	internal unsafe static tm* LocalTime(long* _Time)
	{
		return _localtime64(_Time);
	}

	internal unsafe static long Time(long* _Time)
	{
		return _time64(_Time);
	}

	/// <summary>
	/// Returns null for any input.
	/// </summary>
	internal unsafe static sbyte* getDomain(sbyte* rsUrl)
	{
		sbyte* domain = null;
		return domain;
	}

	/// <summary>
	/// Returns a malloc'd copy of the bytes from start up to, not including, end, with a
	/// terminator; the caller frees it. The buffer size is rounded up to a whole multiple of 1024:
	/// for start 2 and end 5 the length is 3, the buffer 1024 bytes, and the terminator goes at
	/// index 3. end not after start, an oversized length, or a failed allocation give null.
	/// </summary>
	internal unsafe static sbyte* substr(sbyte* str, uint start, uint end)
	{
		if (end <= start)
		{
			return null;
		}
		uint length = end - start;
		// Keeps the rounding below from overflowing, since (length / 1024 + 1) * 1024 must still
		// fit in a uint.
		if (length > uint.MaxValue - 1024u)
		{
			return null;
		}
		sbyte* buffer = (sbyte*)malloc((length / 1024 + 1) * 1024);
		if (buffer == null)
		{
			return null;
		}
		memset(buffer, 0, 1024u);
		strncpy(buffer, (sbyte*)((IntPtr)((void*)str) + (int)start).ToPointer(), length);
		*(sbyte*)((IntPtr)((void*)buffer) + (int)length).ToPointer() = 0;
		return buffer;
	}

	internal static void resetBuf()
	{
	}

	/// <summary>
	/// Steps from lead byte to lead byte: 240 or more takes four bytes, 224 or more three, 192 or
	/// more two, anything else one. It returns the first boundary at or beyond strLength, so a
	/// multi-byte character crossing the limit is counted whole. For E4 B8 AD 41 with a limit of 2
	/// the result is 3.
	/// </summary>
	internal unsafe static int getPosition(sbyte* strTmp, uint strLength)
	{
		uint i = 0u;
		while (i < strLength)
		{
			if ((byte)(*(sbyte*)((IntPtr)(void*)strTmp + (int)i).ToPointer()) >= 240)
			{
				i += 4;
			}
			else if ((byte)(*(sbyte*)((IntPtr)(void*)strTmp + (int)i).ToPointer()) >= 224)
			{
				i += 3;
			}
			else if ((byte)(*(sbyte*)((IntPtr)(void*)strTmp + (int)i).ToPointer()) >= 192)
			{
				i += 2;
			}
			else
			{
				i++;
			}
		}
		int position = (int)i;
		return position;
	}

	/// <summary>
	/// Rotates right one bit per pass, moving the low bit to the top. x = 1 with n = 1 gives
	/// int.MinValue; n of 0 or less returns x unchanged.
	/// </summary>
	internal static int rotateRight(int x, int n)
	{
		for (int i = 0; i < n; i++)
		{
			int lowBit = x & 1;
			x = (int)((uint)x >> 1);
			lowBit <<= 31;
			x += lowBit;
		}
		int rotated = x;
		return rotated;
	}

	/// <summary>
	/// An error is recorded only while the flag is 0 or 8, so once any other code is stored, later
	/// calls leave it in place.
	/// </summary>
	internal static void setParseError(PlayErrorEnum errorId)
	{
		if (Error_flag == 0 || Error_flag == 8)
		{
			Error_flag = (int)errorId;
		}
	}

	internal unsafe static VideoInfo* getVideoList_funshion(sbyte* IqiyiUrl)
	{
		return null;
	}

	/// <summary>
	/// Zeroes the byte at 32 and the words at 0 through 28, 36 through 44, 52 and 56, and sets the
	/// word at 48 to 1. The word at 52 is the link has_videoUrl follows, so a fresh node ends a
	/// list.
	/// </summary>
	internal unsafe static void initVideoInfo(VideoInfo* node)
	{
		*(int*)((IntPtr)node + 4).ToPointer() = 0;
		*(int*)((IntPtr)node + 28).ToPointer() = 0;
		*(int*)node = 0;
		*(int*)((IntPtr)node + 8).ToPointer() = 0;
		*(sbyte*)((IntPtr)node + 32).ToPointer() = 0;
		*(int*)((IntPtr)node + 52).ToPointer() = 0;
		*(int*)((IntPtr)node + 20).ToPointer() = 0;
		*(int*)((IntPtr)node + 16).ToPointer() = 0;
		*(int*)((IntPtr)node + 12).ToPointer() = 0;
		*(int*)((IntPtr)node + 24).ToPointer() = 0;
		*(int*)((IntPtr)node + 48).ToPointer() = 1;
		*(int*)((IntPtr)node + 36).ToPointer() = 0;
		*(int*)((IntPtr)node + 44).ToPointer() = 0;
		*(int*)((IntPtr)node + 40).ToPointer() = 0;
		*(int*)((IntPtr)node + 56).ToPointer() = 0;
	}

	/// <summary>
	/// Same start values as initVideoInfo for the shared offsets, including 1 at 48, plus zeros for
	/// the further words up to 80.
	/// </summary>
	internal unsafe static void initVideoInfoQuality(VideoInfoQuality* node)
	{
		*(int*)((IntPtr)node + 4).ToPointer() = 0;
		*(int*)((IntPtr)node + 28).ToPointer() = 0;
		*(int*)node = 0;
		*(int*)((IntPtr)node + 8).ToPointer() = 0;
		*(sbyte*)((IntPtr)node + 32).ToPointer() = 0;
		*(int*)((IntPtr)node + 76).ToPointer() = 0;
		*(int*)((IntPtr)node + 16).ToPointer() = 0;
		*(int*)((IntPtr)node + 20).ToPointer() = 0;
		*(int*)((IntPtr)node + 12).ToPointer() = 0;
		*(int*)((IntPtr)node + 24).ToPointer() = 0;
		*(int*)((IntPtr)node + 48).ToPointer() = 1;
		*(int*)((IntPtr)node + 36).ToPointer() = 0;
		*(int*)((IntPtr)node + 44).ToPointer() = 0;
		*(int*)((IntPtr)node + 40).ToPointer() = 0;
		*(int*)((IntPtr)node + 80).ToPointer() = 0;
		*(int*)((IntPtr)node + 64).ToPointer() = 0;
		*(int*)((IntPtr)node + 56).ToPointer() = 0;
		*(int*)((IntPtr)node + 60).ToPointer() = 0;
		*(int*)((IntPtr)node + 52).ToPointer() = 0;
		*(int*)((IntPtr)node + 68).ToPointer() = 0;
		*(int*)((IntPtr)node + 72).ToPointer() = 0;
	}

	/// <summary>
	/// The walk starts at the node after head, so head's own URL is never compared; the match is
	/// exact and case-sensitive through strcmp.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool has_videoUrl(VideoInfo* head, sbyte* videoUrl)
	{
		if (head == null)
		{
			return false;
		}
		for (VideoInfo* ptr = (VideoInfo*)*(int*)((IntPtr)head + 52).ToPointer(); ptr != null; ptr = (VideoInfo*)*(int*)((IntPtr)ptr + 52).ToPointer())
		{
			if (strcmp(videoUrl, (sbyte*)*(int*)((IntPtr)ptr + 16).ToPointer()) == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps the largest value seen at offset 64; a smaller or equal value changes nothing.
	/// </summary>
	internal unsafe static void setInfoQuality(VideoInfoQuality* node, int i)
	{
		if (i > *(int*)((IntPtr)node + 64).ToPointer())
		{
			*(int*)((IntPtr)node + 64).ToPointer() = i;
		}
	}

	internal unsafe static VideoInfo* getVideoList_m1905(sbyte* IqiyiUrl)
	{
		return null;
	}

	/// <summary>
	/// g_ParseNow is 1 after startParse and 0 after stopParse; this reads it without changing it.
	/// </summary>
	internal static int currentParse()
	{
		int parseNow = g_ParseNow;
		return parseNow;
	}

	internal static void stopParse()
	{
		g_ParseNow = 0;
	}

	internal static void startParse()
	{
		g_ParseNow = 1;
	}

	/// <summary>
	/// The 64-bit bit count at offsets 16 and 20, low word first, is zeroed and the four state
	/// words at 0 through 12 receive fixed starting values.
	/// </summary>
	internal unsafe static void MD5Init(MD5_CTX* context)
	{
		*(int*)((IntPtr)context + 20).ToPointer() = 0;
		*(int*)((IntPtr)context + 16).ToPointer() = 0;
		*(int*)context = 1732584193;
		*(int*)((IntPtr)context + 4).ToPointer() = -271733879;
		*(int*)((IntPtr)context + 8).ToPointer() = -1732584194;
		*(int*)((IntPtr)context + 12).ToPointer() = 271733878;
	}

	internal unsafe static void MD5Update(MD5_CTX* context, byte* input, uint inputLen)
	{
		// Bytes already buffered, taken from the low bit count: after 70 bytes the count is 560
		// bits and the index is 6.
		uint index = ((uint)*(int*)((IntPtr)context + 16).ToPointer() >> 3) & 0x3F;
		*(int*)((IntPtr)context + 16).ToPointer() = *(int*)((IntPtr)context + 16).ToPointer() + ((int)inputLen << 3);
		// The low count wrapped if its new value is smaller than the amount just added, so one is
		// carried into the high word; the next line adds the bits that inputLen << 3 shifted out.
		if ((uint)(*(int*)((IntPtr)context + 16).ToPointer()) < inputLen << 3)
		{
			*(int*)((IntPtr)context + 20).ToPointer() = *(int*)((IntPtr)context + 20).ToPointer() + 1;
		}
		*(int*)((IntPtr)context + 20).ToPointer() = *(int*)((IntPtr)context + 20).ToPointer() + (int)(inputLen >> 29);
		// Worked example: 63 bytes are buffered and 5 arrive. partLen is 1, and that one byte
		// completes the buffer, which MD5Transform processes. No further full block fits, so the remaining
		// 4 bytes are stored at the start of the buffer.
		uint partLen = 64 - index;
		uint i;
		if (inputLen >= partLen)
		{
			memcpy((byte*)((IntPtr)((void*)context) + 24 + (int)index).ToPointer(), input, partLen);
			MD5Transform((uint*)context, (byte*)((IntPtr)((void*)context) + 24).ToPointer());
			// Whole 64-byte blocks are handed to MD5Transform straight from input, without going through
			// the buffer.
			for (i = partLen; i + 63 < inputLen; i += 64)
			{
				MD5Transform((uint*)context, (byte*)((IntPtr)((void*)input) + (int)i).ToPointer());
			}
			index = 0u;
		}
		else
		{
			i = 0u;
		}
		// The tail that does not fill a whole block is kept in the buffer at index for the next
		// call; when inputLen is less than partLen this is the entire input.
		memcpy((byte*)((IntPtr)((void*)context) + 24 + (int)index).ToPointer(), (byte*)((IntPtr)((void*)input) + (int)i).ToPointer(), inputLen - i);
	}

	/// <summary>
	/// Writes each 32-bit word as four bytes, low byte first; len counts output bytes and is
	/// stepped in fours. 0x01020304 becomes 04 03 02 01.
	/// </summary>
	internal unsafe static void MD5Encode(byte* output, uint* input, uint len)
	{
		uint i = 0u;
		for (uint j = 0u; j < len; j += 4)
		{
			*(sbyte*)((IntPtr)(void*)output + (int)j).ToPointer() = (sbyte)(*(int*)((IntPtr)input + (int)(i * 4)).ToPointer() & 0xFF);
			*(sbyte*)((IntPtr)(void*)output + (int)(j + 1)).ToPointer() = (sbyte)(((uint)*(int*)((IntPtr)input + (int)(i * 4)).ToPointer() >> 8) & 0xFFu);
			*(sbyte*)((IntPtr)(void*)output + (int)(j + 2)).ToPointer() = (sbyte)(((uint)*(int*)((IntPtr)input + (int)(i * 4)).ToPointer() >> 16) & 0xFFu);
			*(sbyte*)((IntPtr)(void*)output + (int)(j + 3)).ToPointer() = (sbyte)(((uint)*(int*)((IntPtr)input + (int)(i * 4)).ToPointer() >> 24) & 0xFFu);
			i++;
		}
	}

	/// <summary>
	/// Inverse of MD5Encode: every four input bytes, low byte first, become one word, so 04 03 02
	/// 01 gives 0x01020304.
	/// </summary>
	internal unsafe static void MD5Decode(uint* output, byte* input, uint len)
	{
		uint i = 0u;
		for (uint j = 0u; j < len; j += 4)
		{
			*(int*)((IntPtr)output + (int)(i * 4)).ToPointer() = *(byte*)((IntPtr)((void*)input) + (int)j).ToPointer() | *(byte*)((IntPtr)((void*)input) + (int)(j + 1)).ToPointer() << 8 | *(byte*)((IntPtr)((void*)input) + (int)(j + 2)).ToPointer() << 16 | *(byte*)((IntPtr)((void*)input) + (int)(j + 3)).ToPointer() << 24;
			i++;
		}
	}

	/// <summary>
	/// Placement form: allocates nothing and returns _Where; the matching delete below does
	/// nothing.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where)
	{
		return _Where;
	}

	internal unsafe static void delete(void* _Where, void* place)
	{
	}

	/// <summary>
	/// The auxiliary container record holds only the container pointer, at offset 0.
	/// </summary>
	internal unsafe static std._Aux_cont* AuxContConstruct(std._Aux_cont* _Ptr, std._Container_base_aux* _Pcont)
	{
		*(int*)_Ptr = (int)_Pcont;
		return _Ptr;
	}

	internal unsafe static std._Container_base_aux* AuxContGetContainer(std._Aux_cont* _Ptr)
	{
		std._Container_base_aux* _Pcont = (std._Container_base_aux*)*(int*)_Ptr;
		return _Pcont;
	}

	internal unsafe static std._Container_base_aux* ContainerBaseAux(std._Container_base_aux* self)
	{
		return self;
	}

	internal unsafe static void ContainerBaseAuxDestroy(std._Container_base_aux* self)
	{
	}

	/// <summary>
	/// A zero first word marks an iterator that belongs to no container.
	/// </summary>
	internal unsafe static std._Iterator_base_aux* IteratorBaseConstruct(std._Iterator_base_aux* _Myproxy)
	{
		*(int*)_Myproxy = 0;
		return _Myproxy;
	}

	/// <summary>
	/// Copies the container's first word into the iterator's first word; IteratorBaseSameContainer
	/// and IteratorBaseHasContainer compare that word.
	/// </summary>
	internal unsafe static void IteratorBaseAdopt(std._Iterator_base_aux* _Myproxy, std._Container_base_aux* _Pcont)
	{
		*(int*)_Myproxy = *(int*)_Pcont;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorBaseSameContainer(std._Iterator_base_aux* _Myproxy, std._Iterator_base_aux* _Other)
	{
		int num;
		if (*(int*)_Myproxy == *(int*)_Other)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorBaseHasContainer(std._Iterator_base_aux* _Myproxy)
	{
		int num;
		if (*(int*)_Myproxy != 0)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// Counts 16-bit units before the first zero; "ab" followed by zero gives 2, and an empty
	/// string gives 0.
	/// </summary>
	internal unsafe static int Utf16Length(ushort* utf16)
	{
		ushort* start = utf16;
		ushort ch;
		do
		{
			ch = *utf16;
			utf16++;
		}
		while (ch != 0);
		return (int)(utf16 - start - 1);
	}

	/// <summary>
	/// A Parcel is a flat record: error code at 0, data pointer at 4, data size at 8, capacity at
	/// 12, position at 16, object array at 20 with its count at 24, flag bytes at 36, 37 and 38,
	/// and a word at 40 that selects ParcelRestartWrite's path. Construction zeroes it through
	/// ParcelInitState.
	/// </summary>
	internal unsafe static Parcel* ParcelConstruct(Parcel* self)
	{
		ParcelInitState(self);
		return self;
	}

	/// <summary>
	/// Releases data without reinitializing, as the object itself is going away.
	/// </summary>
	internal unsafe static void ParcelDestroy(Parcel* self)
	{
		ParcelFreeDataNoInit(self);
	}

	internal unsafe static byte* ParcelData(Parcel* self)
	{
		return (byte*)*(int*)((IntPtr)self + 4).ToPointer();
	}

	/// <summary>
	/// Reports the larger of data size and position, so bytes written past the recorded size still
	/// count: size 8 with position 12 gives 12.
	/// </summary>
	internal unsafe static uint ParcelDataSize(Parcel* self)
	{
		int size;
		if ((uint)(*(int*)((IntPtr)self + 8).ToPointer()) > (uint)(*(int*)((IntPtr)self + 16).ToPointer()))
		{
			size = *(int*)((IntPtr)self + 8).ToPointer();
		}
		else
		{
			size = *(int*)((IntPtr)self + 16).ToPointer();
		}
		return (uint)size;
	}

	/// <summary>
	/// Cannot go below zero because ParcelDataSize is never smaller than the position.
	/// </summary>
	internal unsafe static uint ParcelDataAvail(Parcel* self)
	{
		return ParcelDataSize(self) - ParcelDataPosition(self);
	}

	internal unsafe static uint ParcelDataPosition(Parcel* self)
	{
		return (uint)(*(int*)((IntPtr)self + 16).ToPointer());
	}

	internal unsafe static uint ParcelDataCapacity(Parcel* self)
	{
		return (uint)(*(int*)((IntPtr)self + 12).ToPointer());
	}

	/// <summary>
	/// The data size changes only when ParcelContinueWrite returns 0, so a failed call leaves the old size.
	/// </summary>
	internal unsafe static uint ParcelSetDataSize(Parcel* self, uint size)
	{
		uint err = ParcelContinueWrite(self, size);
		if (err == 0)
		{
			*(int*)((IntPtr)self + 8).ToPointer() = (int)size;
		}
		return err;
	}

	/// <summary>
	/// No bounds check is made here; the readers compare position with data size themselves, so a
	/// position past the end makes later reads fail. The word at 32 is reset as well.
	/// </summary>
	internal unsafe static void ParcelSetDataPosition(Parcel* self, uint pos)
	{
		*(int*)((IntPtr)self + 16).ToPointer() = (int)pos;
		*(int*)((IntPtr)self + 32).ToPointer() = 0;
	}

	/// <summary>
	/// Only grows: a size at or below the current capacity returns 0 without any change.
	/// </summary>
	internal unsafe static uint ParcelSetDataCapacity(Parcel* self, uint size)
	{
		uint result;
		if (size > (uint)(*(int*)((IntPtr)self + 12).ToPointer()))
		{
			result = ParcelContinueWrite(self, size);
		}
		else
		{
			result = 0u;
		}
		return result;
	}

	/// <summary>
	/// Restarts the buffer at len bytes, copies buffer in, sets the data size to len, and clears
	/// the byte at 36 so ParcelHasFileDescriptors scans again on its next call. On error nothing is
	/// copied and the error is returned.
	/// </summary>
	internal unsafe static uint ParcelSetData(Parcel* self, byte* buffer, uint len)
	{
		uint err = ParcelRestartWrite(self, len);
		if (err == 0)
		{
			memcpy(ParcelData(self), buffer, len);
			*(int*)((IntPtr)self + 8).ToPointer() = (int)len;
			*(sbyte*)((IntPtr)self + 36).ToPointer() = 0;
		}
		return err;
	}

	/// <summary>
	/// Returns the previous allow flag at 38 and can only clear it, never set it; passing the
	/// returned value to ParcelRestoreAllowFds undoes the change.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ParcelPushAllowFds(Parcel* self, [MarshalAs(UnmanagedType.U1)] bool allowFds)
	{
		bool flag = *(byte*)((IntPtr)self + 38).ToPointer() != 0;
		if (!allowFds)
		{
			*(sbyte*)((IntPtr)self + 38).ToPointer() = 0;
		}
		return flag;
	}

	internal unsafe static void ParcelRestoreAllowFds(Parcel* self, [MarshalAs(UnmanagedType.U1)] bool lastValue)
	{
		*(bool*)((IntPtr)self + 38).ToPointer() = lastValue;
	}

	/// <summary>
	/// The byte at 36 marks whether the state at 37 is current; when it is 0 a scan runs first.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ParcelHasFileDescriptors(Parcel* self)
	{
		if (*(byte*)((IntPtr)self + 36).ToPointer() == 0)
		{
			ParcelScanForFds(self);
		}
		return *(byte*)((IntPtr)self + 37).ToPointer() != 0;
	}

	internal unsafe static uint* ParcelObjects(Parcel* self)
	{
		return (uint*)*(int*)((IntPtr)self + 20).ToPointer();
	}

	internal unsafe static uint ParcelObjectsCount(Parcel* self)
	{
		return (uint)(*(int*)((IntPtr)self + 24).ToPointer());
	}

	internal unsafe static uint ParcelErrorCheck(Parcel* self)
	{
		return (uint)(*(int*)self);
	}

	internal unsafe static void ParcelSetError(Parcel* self, uint err)
	{
		*(int*)self = (int)err;
	}

	/// <summary>
	/// Advances the position by len and raises the data size when the position passes it; the
	/// result is always 0. Position 8 and size 8 with len 4 become 12 and 12.
	/// </summary>
	internal unsafe static uint ParcelFinishWrite(Parcel* self, uint len)
	{
		*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + (int)len;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer()) > (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			*(int*)((IntPtr)self + 8).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer();
		}
		return 0u;
	}

	/// <summary>
	/// The end position is computed in uint, so a sum that wraps below the current position returns
	/// uint.MaxValue. Capacity grows only when needed, and exactly len bytes are copied with no
	/// padding: position 10 with len 3 becomes 13.
	/// </summary>
	internal unsafe static uint ParcelWriteUnpadded(Parcel* self, void* data, uint len)
	{
		uint end = (uint)(*(int*)((IntPtr)self + 16).ToPointer()) + len;
		if (end < (uint)(*(int*)((IntPtr)self + 16).ToPointer()))
		{
			return uint.MaxValue;
		}
		if (end > (uint)(*(int*)((IntPtr)self + 12).ToPointer()))
		{
			uint err = ParcelGrowData(self, len);
			if (err != 0)
			{
				return err;
			}
		}
		memcpy((byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer(), data, len);
		return ParcelFinishWrite(self, len);
	}

	/// <summary>
	/// On failure returns the error word stored at offset 0 rather than a fixed code.
	/// </summary>
	internal unsafe static uint ParcelWrite(Parcel* self, void* data, uint len)
	{
		void* ptr = ParcelWriteInplace(self, len);
		uint result;
		if (ptr != null)
		{
			memcpy(ptr, data, len);
			result = 0u;
		}
		else
		{
			result = (uint)(*(int*)self);
		}
		return result;
	}

	/// <summary>
	/// Reserves len rounded up to a multiple of 4, so 5 becomes 8, growing the buffer when the end
	/// passes capacity, and returns a pointer to the start of the reserved space; the position has
	/// already moved past it when the caller writes there.
	/// </summary>
	internal unsafe static void* ParcelWriteInplace(Parcel* self, uint len)
	{
		uint padded = (len + 3) & 0xFFFFFFFCu;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + (int)padded) < (uint)(*(int*)((IntPtr)self + 16).ToPointer()))
		{
			return null;
		}
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + (int)padded) > (uint)(*(int*)((IntPtr)self + 12).ToPointer()))
		{
			uint err = ParcelGrowData(self, padded);
			if (err != 0)
			{
				return null;
			}
		}
		byte* ptr = (byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer();
		ParcelFinishWrite(self, padded);
		return ptr;
	}

	internal unsafe static uint ParcelWriteInt32(Parcel* self, int val)
	{
		return WriteAlignedInt32(self, val);
	}

	internal unsafe static uint ParcelWriteInt64(Parcel* self, long val)
	{
		return WriteAlignedInt64(self, val);
	}

	internal unsafe static uint ParcelWriteFloat(Parcel* self, float val)
	{
		return WriteAlignedFloat(self, val);
	}

	internal unsafe static uint ParcelWriteDouble(Parcel* self, double val)
	{
		return WriteAlignedDouble(self, val);
	}

	/// <summary>
	/// The pointer-sized forms use the 32-bit readers and writers, matching the 32-bit pointers
	/// stored throughout this code.
	/// </summary>
	internal unsafe static uint ParcelWriteIntPtr(Parcel* self, int val)
	{
		return WriteAlignedInt32(self, val);
	}

	/// <summary>
	/// Writes the terminator too, padded to 4: "abc" takes 4 bytes and "abcd" takes 8.
	/// </summary>
	internal unsafe static uint ParcelWriteCString(Parcel* self, sbyte* str)
	{
		return ParcelWrite(self, str, strlen(str) + 1);
	}

	internal unsafe static uint ParcelWriteNoException(Parcel* self)
	{
		return ParcelWriteInt32(self, 0);
	}

	/// <summary>
	/// The bounds check and the position advance both use len rounded up to 4, but only len bytes
	/// are copied; the first comparison rejects a sum that wraps around. Reading 5 bytes at
	/// position 0 needs a data size of at least 8 and leaves the position at 8.
	/// </summary>
	internal unsafe static uint ParcelRead(Parcel* self, void* outData, uint len)
	{
		uint result;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + (int)((len + 3) & 0xFFFFFFFCu)) >= (uint)(*(int*)((IntPtr)self + 16).ToPointer()) && (uint)(*(int*)((IntPtr)self + 16).ToPointer() + (int)((len + 3) & 0xFFFFFFFCu)) <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			memcpy(outData, (byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer(), len);
			*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + ((int)len + 3 & -4);
			result = 0u;
		}
		else
		{
			result = uint.MaxValue;
		}
		return result;
	}

	/// <summary>
	/// Same check and advance as ParcelRead, but returns a pointer into the parcel's own buffer,
	/// which stays valid only until that buffer is reallocated.
	/// </summary>
	internal unsafe static void* ParcelReadInplace(Parcel* self, uint len)
	{
		void* result;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + (int)((len + 3) & 0xFFFFFFFCu)) >= (uint)(*(int*)((IntPtr)self + 16).ToPointer()) && (uint)(*(int*)((IntPtr)self + 16).ToPointer() + (int)((len + 3) & 0xFFFFFFFCu)) <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			void* ptr = (byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer();
			*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + ((int)len + 3 & -4);
			result = ptr;
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal unsafe static uint ParcelReadInt32(Parcel* self, int* pArg)
	{
		return ReadAlignedInt32(self, pArg);
	}

	internal unsafe static int ParcelReadInt32(Parcel* self)
	{
		return ReadAlignedInt32(self);
	}

	internal unsafe static uint ParcelReadInt64(Parcel* self, long* pArg)
	{
		return ReadAlignedInt64(self, pArg);
	}

	internal unsafe static long ParcelReadInt64(Parcel* self)
	{
		return ReadAlignedInt64(self);
	}

	internal unsafe static uint ParcelReadFloat(Parcel* self, float* pArg)
	{
		return ReadAlignedFloat(self, pArg);
	}

	internal unsafe static float ParcelReadFloat(Parcel* self)
	{
		return ReadAlignedFloat(self);
	}

	internal unsafe static uint ParcelReadDouble(Parcel* self, double* pArg)
	{
		return ReadAlignedDouble(self, pArg);
	}

	internal unsafe static double ParcelReadDouble(Parcel* self)
	{
		return ReadAlignedDouble(self);
	}

	internal unsafe static uint ParcelReadIntPtr(Parcel* self, int* pArg)
	{
		return ReadAlignedInt32(self, pArg);
	}

	internal unsafe static int ParcelReadIntPtr(Parcel* self)
	{
		return ReadAlignedInt32(self);
	}

	/// <summary>
	/// Searches for the terminator only in the bytes between position and data size. The position
	/// advances by the length plus terminator, rounded up to 4: "abc" advances 4, "abcd" advances
	/// 8. With no terminator in range it returns null and leaves the position unchanged.
	/// </summary>
	internal unsafe static sbyte* ParcelReadCString(Parcel* self)
	{
		uint dataSize = (uint)(*(int*)((IntPtr)self + 8).ToPointer());
		uint dataPos = (uint)(*(int*)((IntPtr)self + 16).ToPointer());
		uint avail = (dataPos < dataSize) ? (dataSize - dataPos) : 0u;
		if (avail > 0)
		{
			sbyte* str = (sbyte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer();
			sbyte* eos = (sbyte*)memchr(str, 0, avail);
			if (eos != null)
			{
				uint len = (uint)(eos - str);
				*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + ((int)len + 4 & -4);
				return str;
			}
		}
		return null;
	}

	/// <summary>
	/// A code of -128 is followed by a header whose size, read next, counts from the start of that
	/// size field: with the size field at 4 and a size of 12 the position moves to 16. The skip
	/// happens only when the size is non-negative, does not wrap and stays within the data; the
	/// function then returns 0 in every case. Any other code is returned as read.
	/// </summary>
	internal unsafe static int ParcelReadExceptionCode(Parcel* self)
	{
		int code = ReadAlignedInt32(self);
		int result;
		if (code == -128)
		{
			int headerStart = (int)ParcelDataPosition(self);
			int headerSize = ReadAlignedInt32(self);
			uint newPos = (uint)headerStart + (uint)headerSize;
			if (headerSize >= 0 && newPos >= (uint)headerStart && newPos <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
			{
				ParcelSetDataPosition(self, newPos);
			}
			result = 0;
		}
		else
		{
			result = code;
		}
		return result;
	}

	/// <summary>
	/// The Ipc accessors return the same fields as ParcelData, ParcelDataSize, ParcelObjects and
	/// ParcelObjectsCount.
	/// </summary>
	internal unsafe static byte* ParcelIpcData(Parcel* self)
	{
		return (byte*)*(int*)((IntPtr)self + 4).ToPointer();
	}

	internal unsafe static uint ParcelIpcDataSize(Parcel* self)
	{
		int size;
		if ((uint)(*(int*)((IntPtr)self + 8).ToPointer()) > (uint)(*(int*)((IntPtr)self + 16).ToPointer()))
		{
			size = *(int*)((IntPtr)self + 8).ToPointer();
		}
		else
		{
			size = *(int*)((IntPtr)self + 16).ToPointer();
		}
		return (uint)size;
	}

	internal unsafe static uint* ParcelIpcObjects(Parcel* self)
	{
		return (uint*)*(int*)((IntPtr)self + 20).ToPointer();
	}

	internal unsafe static uint ParcelIpcObjectsCount(Parcel* self)
	{
		return (uint)(*(int*)((IntPtr)self + 24).ToPointer());
	}

	internal unsafe static void ParcelReleaseObjects(Parcel* self)
	{
		uint count = (uint)(*(int*)((IntPtr)self + 24).ToPointer());
		byte* data = (byte*)*(int*)((IntPtr)self + 4).ToPointer();
		uint* objects = (uint*)*(int*)((IntPtr)self + 20).ToPointer();
	}

	internal unsafe static void ParcelAcquireObjects(Parcel* self)
	{
		uint count = (uint)(*(int*)((IntPtr)self + 24).ToPointer());
		byte* data = (byte*)*(int*)((IntPtr)self + 4).ToPointer();
		uint* objects = (uint*)*(int*)((IntPtr)self + 20).ToPointer();
	}

	/// <summary>
	/// Releases through ParcelFreeDataNoInit and then reinitialises, so the parcel can be written again without
	/// being constructed anew.
	/// </summary>
	internal unsafe static void ParcelFreeData(Parcel* self)
	{
		ParcelFreeDataNoInit(self);
		ParcelInitState(self);
	}

	/// <summary>
	/// Grows to 1.5 times the current data size plus the requested length. With size 100 and len 20
	/// the target is 180. A target that does not exceed the current size skips ParcelContinueWrite and returns 0.
	/// </summary>
	internal unsafe static uint ParcelGrowData(Parcel* self, uint len)
	{
		uint newSize = (uint)((*(int*)((IntPtr)self + 8).ToPointer() + (int)len) * 3) / 2u;
		uint err;
		if (newSize <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			err = 0u;
		}
		else
		{
			err = ParcelContinueWrite(self, newSize);
		}
		return err;
	}

	/// <summary>
	/// When +40 is non-zero, the buffer is not realloc'd. Instead the parcel is freed,
	/// reinitialised, and ParcelContinueWrite is asked for desired bytes.
	/// </summary>
	internal unsafe static uint ParcelRestartWrite(Parcel* self, uint desired)
	{
		uint result;
		if (*(int*)((IntPtr)self + 40).ToPointer() != 0)
		{
			ParcelFreeData(self);
			result = ParcelContinueWrite(self, desired);
		}
		else
		{
			byte* data = (byte*)realloc((void*)*(int*)((IntPtr)self + 4).ToPointer(), desired);
			// A failed realloc is tolerated when desired fits within the current capacity, and the
			// old buffer is then kept. Otherwise the error word is set to -1 and uint.MaxValue is
			// returned with the rest of the parcel untouched.
			if (data == null && desired > (uint)(*(int*)((IntPtr)self + 12).ToPointer()))
			{
				*(int*)self = -1;
				result = uint.MaxValue;
			}
			else
			{
				ParcelReleaseObjects(self);
				if (data != null)
				{
					*(int*)((IntPtr)self + 4).ToPointer() = (int)data;
					*(int*)((IntPtr)self + 12).ToPointer() = (int)desired;
				}
				*(int*)((IntPtr)self + 16).ToPointer() = 0;
				*(int*)((IntPtr)self + 8).ToPointer() = 0;
				// The object array is freed and its counts cleared, and the flag bytes return to
				// their starting values, matching ParcelInitState; the position and data size were
				// reset just before.
				free((void*)*(int*)((IntPtr)self + 20).ToPointer());
				*(int*)((IntPtr)self + 20).ToPointer() = 0;
				*(int*)((IntPtr)self + 28).ToPointer() = 0;
				*(int*)((IntPtr)self + 24).ToPointer() = 0;
				*(int*)((IntPtr)self + 32).ToPointer() = 0;
				*(sbyte*)((IntPtr)self + 37).ToPointer() = 0;
				*(sbyte*)((IntPtr)self + 36).ToPointer() = 1;
				*(sbyte*)((IntPtr)self + 38).ToPointer() = 1;
				result = 0u;
			}
		}
		return result;
	}

	/// <summary>
	/// Every field is zero except the flag bytes at 36 and 38, which start at 1.
	/// </summary>
	internal unsafe static void ParcelInitState(Parcel* self)
	{
		*(int*)self = 0;
		*(int*)((IntPtr)self + 4).ToPointer() = 0;
		*(int*)((IntPtr)self + 8).ToPointer() = 0;
		*(int*)((IntPtr)self + 12).ToPointer() = 0;
		*(int*)((IntPtr)self + 16).ToPointer() = 0;
		*(int*)((IntPtr)self + 20).ToPointer() = 0;
		*(int*)((IntPtr)self + 24).ToPointer() = 0;
		*(int*)((IntPtr)self + 28).ToPointer() = 0;
		*(int*)((IntPtr)self + 32).ToPointer() = 0;
		*(sbyte*)((IntPtr)self + 37).ToPointer() = 0;
		*(sbyte*)((IntPtr)self + 36).ToPointer() = 1;
		*(sbyte*)((IntPtr)self + 38).ToPointer() = 1;
		*(int*)((IntPtr)self + 40).ToPointer() = 0;
	}

	/// <summary>
	/// Performs no work, so ParcelHasFileDescriptors reports whatever byte 37 already holds.
	/// </summary>
	internal unsafe static void ParcelScanForFds(Parcel* self)
	{
	}

	/// <summary>
	/// A Blob holds a mapped flag byte at 0, a data pointer at 4 and a size at 8. BlobDestroy and
	/// BlobRelease both end in BlobClear, which only zeroes these fields and frees nothing.
	/// </summary>
	internal unsafe static Parcel.Blob* BlobConstruct(Parcel.Blob* self)
	{
		*(sbyte*)self = 0;
		*(int*)((IntPtr)self + 4).ToPointer() = 0;
		*(int*)((IntPtr)self + 8).ToPointer() = 0;
		return self;
	}

	internal unsafe static void BlobDestroy(Parcel.Blob* self)
	{
		BlobRelease(self);
	}

	internal unsafe static void BlobRelease(Parcel.Blob* self)
	{
		BlobClear(self);
	}

	internal unsafe static void BlobInit(Parcel.Blob* self, [MarshalAs(UnmanagedType.U1)] bool mapped, void* data, uint size)
	{
		*(bool*)self = mapped;
		*(int*)((IntPtr)self + 4).ToPointer() = (int)data;
		*(int*)((IntPtr)self + 8).ToPointer() = (int)size;
	}

	internal unsafe static void BlobClear(Parcel.Blob* self)
	{
		*(sbyte*)self = 0;
		*(int*)((IntPtr)self + 4).ToPointer() = 0;
		*(int*)((IntPtr)self + 8).ToPointer() = 0;
	}

	/// <summary>
	/// Destruction goes through TreeTidy on the underlying tree.
	/// </summary>
	internal unsafe static void MultimapDestroy(std.multimap* self)
	{
		TreeTidy((std._Tree*)self);
	}

	[SpecialName]
	internal unsafe static std.multimap* MultimapAssign(std.multimap* self, std.multimap* other)
	{
		TreeAssign((std._Tree*)self, (std._Tree*)other);
		return self;
	}

	/// <summary>
	/// Returns 0 and leaves output untouched.
	/// </summary>
	internal unsafe static int test(sbyte* arg, sbyte** output)
	{
		return 0;
	}

	internal unsafe static void TreeDestroy(std.ig* self)
	{
		TreeValDestroy((std._Tree_val*)self);
	}

	internal unsafe static void TreeValDestroy(std._Tree_val* self)
	{
		TreeNodDestroy((std._Tree_nod*)self);
	}

	internal unsafe static void TreeNodDestroy(std._Tree_nod* self)
	{
		TreeCompDestroy((std.ij*)self);
	}

	internal unsafe static void TreeCompDestroy(std.ij* self)
	{
		avc((std.il*)self);
	}

	/// <summary>
	/// The key is the first member of the value stored at node offset 12.
	/// </summary>
	internal unsafe static char** TreeKey(Node* _Pnode)
	{
		return KeyOf(NodeValue(_Pnode));
	}

	/// <summary>
	/// The tree's head node sits at offset 24, and the end iterator points at it.
	/// </summary>
	internal unsafe static std._Tree.iterator* TreeEnd(std._Tree* self, std._Tree.iterator* where)
	{
		IteratorConstruct(where, (Node*)*(int*)((IntPtr)self + 24).ToPointer(), self);
		return where;
	}

	internal unsafe static std.allocator* TreeGetAllocator(std._Tree* self, std.allocator* allocator)
	{
		AllocatorConstruct(allocator, (std.allocator*)((IntPtr)self + 20).ToPointer());
		return allocator;
	}

	internal unsafe static std.less* TreeKeyComp(std._Tree* self, std.less* comparer)
	{
		return comparer;
	}

	/// <summary>
	/// Wraps TreeLowerBoundNode's result, which is the head node when every key is smaller, in an
	/// iterator over self.
	/// </summary>
	internal unsafe static std._Tree.iterator* TreeLowerBound(std._Tree* self, std._Tree.iterator* where, char** _Keyval)
	{
		IteratorConstruct(where, TreeLowerBoundNode(self, _Keyval), self);
		return where;
	}

	/// <summary>
	/// Copies the structure through TreeCopyNodes, then recomputes leftmost and rightmost. An empty copy
	/// points both at the head.
	/// </summary>
	internal unsafe static void TreeCopy(std._Tree* self, std._Tree* _Right)
	{
		*(int*)TreeRoot(self) = (int)TreeCopyNodes(self, (Node*)*(int*)TreeRoot(_Right), (Node*)*(int*)((IntPtr)self + 24).ToPointer());
		*(int*)((IntPtr)self + 28).ToPointer() = (int)TreeSize(_Right);
		// The nil byte of the copied root decides the branch.
		if (*NodeIsNil((Node*)*(int*)TreeRoot(self)) == 0)
		{
			*(int*)TreeLeftmost(self) = (int)TreeMin((Node*)*(int*)TreeRoot(self));
			*(int*)TreeRightmost(self) = (int)TreeMax((Node*)*(int*)TreeRoot(self));
		}
		else
		{
			*(int*)TreeLeftmost(self) = *(int*)((IntPtr)self + 24).ToPointer();
			*(int*)TreeRightmost(self) = *(int*)((IntPtr)self + 24).ToPointer();
		}
	}

	/// <summary>
	/// Allocates the head node, marks it nil, and points root, leftmost and rightmost at it, which
	/// is the empty-tree state; the element count at offset 28 starts at 0. The head's parent slot
	/// holds the root, its left slot the leftmost node and its right slot the rightmost.
	/// </summary>
	internal unsafe static void TreeInit(std._Tree* self)
	{
		*(int*)((IntPtr)self + 24).ToPointer() = (int)TreeBuyNode(self);
		*NodeIsNil((Node*)*(int*)((IntPtr)self + 24).ToPointer()) = 1;
		*(int*)TreeRoot(self) = *(int*)((IntPtr)self + 24).ToPointer();
		*(int*)TreeLeftmost(self) = *(int*)((IntPtr)self + 24).ToPointer();
		*(int*)TreeRightmost(self) = *(int*)((IntPtr)self + 24).ToPointer();
		*(int*)((IntPtr)self + 28).ToPointer() = 0;
	}

	internal unsafe static std.allocator* AllocatorConstruct(std.allocator* self)
	{
		return self;
	}

	[SpecialName]
	internal unsafe static std.allocator* AllocatorConstruct(std.allocator* self, std.allocator* other)
	{
		return self;
	}

	/// <summary>
	/// Compares the first words of the two keys as unsigned 32-bit values, that is the stored
	/// pointers themselves and not any text they point to.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool LessCompare(std.less* self, char** _Left, char** _Right)
	{
		int num;
		if ((uint)(*(int*)_Left) < (uint)(*(int*)_Right))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	internal unsafe static std.pair* IteratorDeref(std._Tree.iterator* self)
	{
		return ConstIteratorDeref((std._Tree.const_iterator*)self);
	}

	/// <summary>
	/// Both iterators must belong to the same container or _invalid_parameter_noinfo is called;
	/// equality then means they hold the same node at offset 4.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ConstIteratorEquals(std._Tree.const_iterator* self, std._Tree.const_iterator* _Right)
	{
		if (!IteratorBaseHasContainer((std._Iterator_base_aux*)self) || !IteratorBaseSameContainer((std._Iterator_base_aux*)self, (std._Iterator_base_aux*)_Right))
		{
			_invalid_parameter_noinfo();
		}
		int num;
		if (*(int*)((IntPtr)self + 4).ToPointer() == *(int*)((IntPtr)_Right + 4).ToPointer())
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	internal unsafe static Node* ConstIteratorNode(std._Tree.const_iterator* self)
	{
		return (Node*)*(int*)((IntPtr)self + 4).ToPointer();
	}

	internal unsafe static std.pair* PairConstruct(std.pair* self, char** _Val1, char** _Val2)
	{
		*(int*)self = *(int*)_Val1;
		*(int*)((IntPtr)self + 4).ToPointer() = *(int*)_Val2;
		return self;
	}

	/// <summary>
	/// Node layout: left child at 0, parent at 4, right child at 8, value at 12, color byte at 20,
	/// nil byte at 21.
	/// </summary>
	internal unsafe static sbyte* NodeIsNil(Node* _Pnode)
	{
		return (sbyte*)((IntPtr)_Pnode + 21).ToPointer();
	}

	internal unsafe static Node** NodeLeft(Node* _Pnode)
	{
		return (Node**)_Pnode;
	}

	internal unsafe static Node** NodeParent(Node* _Pnode)
	{
		return (Node**)((IntPtr)_Pnode + 4).ToPointer();
	}

	internal unsafe static Node** NodeRight(Node* _Pnode)
	{
		return (Node**)((IntPtr)_Pnode + 8).ToPointer();
	}

	internal unsafe static std.pair* NodeValue(Node* _Pnode)
	{
		return (std.pair*)((IntPtr)_Pnode + 12).ToPointer();
	}

	internal unsafe static std._Tree.iterator* TreeBegin(std._Tree* self, std._Tree.iterator* where)
	{
		IteratorConstruct(where, (Node*)*(int*)TreeLeftmost(self), self);
		return where;
	}

	internal unsafe static uint TreeSize(std._Tree* self)
	{
		return (uint)(*(int*)((IntPtr)self + 28).ToPointer());
	}

	/// <summary>
	/// Finds the first node whose key is not less than _Keyval: a smaller key sends the search
	/// right, otherwise the node is remembered and the search goes left. With keys 10, 20 and 30
	/// and target 15 it returns the 20 node; when every key is smaller it returns the head.
	/// </summary>
	internal unsafe static Node* TreeLowerBoundNode(std._Tree* self, char** _Keyval)
	{
		Node* node = (Node*)*(int*)TreeRoot(self);
		Node* where = (Node*)*(int*)((IntPtr)self + 24).ToPointer();
		while (*NodeIsNil(node) == 0)
		{
			if (LessCompare((std.less*)((IntPtr)self + 8).ToPointer(), TreeKey(node), _Keyval))
			{
				node = (Node*)*(int*)NodeRight(node);
				continue;
			}
			where = node;
			node = (Node*)*(int*)NodeLeft(node);
		}
		return where;
	}

	internal unsafe static Node** TreeLeftmost(std._Tree* self)
	{
		return NodeLeft((Node*)*(int*)((IntPtr)self + 24).ToPointer());
	}

	/// <summary>
	/// Follows right children until the next one is nil; the input must itself be a real node.
	/// </summary>
	internal unsafe static Node* TreeMax(Node* _Pnode)
	{
		while (*NodeIsNil((Node*)*(int*)NodeRight(_Pnode)) == 0)
		{
			_Pnode = (Node*)*(int*)NodeRight(_Pnode);
		}
		return _Pnode;
	}

	/// <summary>
	/// Mirror of TreeMax along left children.
	/// </summary>
	internal unsafe static Node* TreeMin(Node* _Pnode)
	{
		while (*NodeIsNil((Node*)*(int*)NodeLeft(_Pnode)) == 0)
		{
			_Pnode = (Node*)*(int*)NodeLeft(_Pnode);
		}
		return _Pnode;
	}

	internal unsafe static Node** TreeRightmost(std._Tree* self)
	{
		return NodeRight((Node*)*(int*)((IntPtr)self + 24).ToPointer());
	}

	internal unsafe static Node** TreeRoot(std._Tree* self)
	{
		return NodeParent((Node*)*(int*)((IntPtr)self + 24).ToPointer());
	}

	internal unsafe static char** KeyOf(std.pair* _Val)
	{
		return (char**)_Val;
	}

	internal unsafe static void AuxAllocatorDeallocate(std.io* self, std._Aux_cont* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal unsafe static void NodeAllocatorDeallocate(std.ip* self, Node* _Ptr, uint count)
	{
		delete(_Ptr);
	}

	internal unsafe static void NodePtrAllocatorDestroy(std.iq* self, Node** _Ptr)
	{
		NodePtrDestroy(_Ptr);
	}

	internal unsafe static std._Tree.iterator* IteratorConstruct(std._Tree.iterator* self, Node* _Pnode, std._Tree* _Plist)
	{
		ConstIteratorConstruct((std._Tree.const_iterator*)self, _Pnode, _Plist);
		return self;
	}

	internal unsafe static std._Tree.const_iterator* ConstIteratorConstruct(std._Tree.const_iterator* self)
	{
		TreeValIterConstruct((std.ir*)self);
		*(int*)((IntPtr)self + 4).ToPointer() = 0;
		return self;
	}

	internal unsafe static std.pair* ConstIteratorDeref(std._Tree.const_iterator* self)
	{
		if (!IteratorBaseHasContainer((std._Iterator_base_aux*)self))
		{
			_invalid_parameter_noinfo();
		}
		if (*(int*)((IntPtr)self + 4).ToPointer() == *(int*)((IntPtr)IteratorBaseGetContainer((std._Iterator_base_aux*)self) + 24).ToPointer())
		{
			_invalid_parameter_noinfo();
		}
		return NodeValue((Node*)*(int*)((IntPtr)self + 4).ToPointer());
	}

	internal unsafe static std._Tree.const_iterator* ConstIteratorPreIncrement(std._Tree.const_iterator* self)
	{
		ConstIteratorInc(self);
		return self;
	}

	internal unsafe static std._Tree.const_iterator* ConstIteratorPreDecrement(std._Tree.const_iterator* self)
	{
		ConstIteratorDec(self);
		return self;
	}

	internal unsafe static std.ir* TreeValIterConstruct(std.ir* self)
	{
		RanitConstruct((std._Ranit*)self);
		return self;
	}

	internal unsafe static std._Ranit* RanitConstruct(std._Ranit* self)
	{
		IteratorBaseConstruct((std._Iterator_base_aux*)self);
		return self;
	}

	internal unsafe static sbyte* NodeColor(Node* _Pnode)
	{
		return (sbyte*)((IntPtr)_Pnode + 20).ToPointer();
	}

	internal unsafe static uint TreeMaxSize(std._Tree* self)
	{
		return AllocatorMaxSize((std.allocator*)((IntPtr)self + 20).ToPointer());
	}

	/// <summary>
	/// Frees every node, then restores the empty-tree state: root, leftmost and rightmost at the
	/// head and size 0.
	/// </summary>
	internal unsafe static void TreeEraseAll(std._Tree* self)
	{
		TreeErase(self, (Node*)*(int*)TreeRoot(self));
		*(int*)TreeRoot(self) = *(int*)((IntPtr)self + 24).ToPointer();
		*(int*)((IntPtr)self + 28).ToPointer() = 0;
		*(int*)TreeLeftmost(self) = *(int*)((IntPtr)self + 24).ToPointer();
		*(int*)TreeRightmost(self) = *(int*)((IntPtr)self + 24).ToPointer();
	}

	/// <summary>
	/// Erases each right subtree recursively and walks down left children in the loop, freeing each
	/// node after its left child has been read, so recursion depth follows right branches only.
	/// </summary>
	internal unsafe static void TreeErase(std._Tree* self, Node* _Rootnode)
	{
		for (Node* node = _Rootnode; *NodeIsNil(node) == 0; _Rootnode = node)
		{
			TreeErase(self, (Node*)*(int*)NodeRight(node));
			node = (Node*)*(int*)NodeLeft(node);
			NodeAllocatorDestroy((std.ip*)((IntPtr)self + 12).ToPointer(), _Rootnode);
			NodeAllocatorDeallocate((std.ip*)((IntPtr)self + 12).ToPointer(), _Rootnode, 1u);
		}
	}

	/// <summary>
	/// Moves the right child up into _Wherenode's place: the child's left subtree becomes
	/// _Wherenode's right subtree, the parent link or the root is redirected, and _Wherenode
	/// becomes the child's left child. Key order is preserved.
	/// </summary>
	internal unsafe static void TreeRotateLeft(std._Tree* self, Node* _Wherenode)
	{
		Node* pnode = (Node*)*(int*)NodeRight(_Wherenode);
		*(int*)NodeRight(_Wherenode) = *(int*)NodeLeft(pnode);
		if (*NodeIsNil((Node*)*(int*)NodeLeft(pnode)) == 0)
		{
			*(int*)NodeParent((Node*)*(int*)NodeLeft(pnode)) = (int)_Wherenode;
		}
		*(int*)NodeParent(pnode) = *(int*)NodeParent(_Wherenode);
		if ((int)_Wherenode == *(int*)TreeRoot(self))
		{
			*(int*)TreeRoot(self) = (int)pnode;
		}
		else if ((int)_Wherenode == *(int*)NodeLeft((Node*)*(int*)NodeParent(_Wherenode)))
		{
			*(int*)NodeLeft((Node*)*(int*)NodeParent(_Wherenode)) = (int)pnode;
		}
		else
		{
			*(int*)NodeRight((Node*)*(int*)NodeParent(_Wherenode)) = (int)pnode;
		}
		*(int*)NodeLeft(pnode) = (int)_Wherenode;
		*(int*)NodeParent(_Wherenode) = (int)pnode;
	}

	/// <summary>
	/// Mirror of TreeRotateLeft: the left child moves up and _Wherenode becomes its right child.
	/// </summary>
	internal unsafe static void TreeRotateRight(std._Tree* self, Node* _Wherenode)
	{
		Node* pnode = (Node*)*(int*)NodeLeft(_Wherenode);
		*(int*)NodeLeft(_Wherenode) = *(int*)NodeRight(pnode);
		if (*NodeIsNil((Node*)*(int*)NodeRight(pnode)) == 0)
		{
			*(int*)NodeParent((Node*)*(int*)NodeRight(pnode)) = (int)_Wherenode;
		}
		*(int*)NodeParent(pnode) = *(int*)NodeParent(_Wherenode);
		if ((int)_Wherenode == *(int*)TreeRoot(self))
		{
			*(int*)TreeRoot(self) = (int)pnode;
		}
		else if ((int)_Wherenode == *(int*)NodeRight((Node*)*(int*)NodeParent(_Wherenode)))
		{
			*(int*)NodeRight((Node*)*(int*)NodeParent(_Wherenode)) = (int)pnode;
		}
		else
		{
			*(int*)NodeLeft((Node*)*(int*)NodeParent(_Wherenode)) = (int)pnode;
		}
		*(int*)NodeRight(pnode) = (int)_Wherenode;
		*(int*)NodeParent(_Wherenode) = (int)pnode;
	}

	internal unsafe static Node* NodeAllocatorAllocate(std.ip* self, uint _Count)
	{
		return AllocateNodes(_Count, null);
	}

	internal unsafe static void NodePtrAllocatorConstruct(std.iq* self, Node** _Ptr, Node** _Val)
	{
		NodePtrConstruct(_Ptr, _Val);
	}

	internal unsafe static std._Tree.iterator* IteratorPreDecrement(std._Tree.iterator* self)
	{
		ConstIteratorPreDecrement((std._Tree.const_iterator*)self);
		return self;
	}

	/// <summary>
	/// A null _Plist calls _invalid_parameter_noinfo; the iterator then adopts the container so
	/// later comparisons and moves can check it.
	/// </summary>
	internal unsafe static std._Tree.const_iterator* ConstIteratorConstruct(std._Tree.const_iterator* self, Node* _Pnode, std._Tree* _Plist)
	{
		TreeValIterConstruct((std.ir*)self);
		*(int*)((IntPtr)self + 4).ToPointer() = (int)_Pnode;
		if (_Plist == null)
		{
			_invalid_parameter_noinfo();
		}
		IteratorBaseAdopt((std._Iterator_base_aux*)self, (std._Container_base_aux*)_Plist);
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ConstIteratorNotEquals(std._Tree.const_iterator* self, std._Tree.const_iterator* _Right)
	{
		int num;
		if (!ConstIteratorEquals(self, _Right))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// From the end position, the head node, it moves to the rightmost node, and an empty tree is
	/// rejected. Otherwise it takes the largest node of the left subtree if there is one, or climbs
	/// while the current node is a left child; climbing to the head means the iterator was at the
	/// first element, which is rejected.
	/// </summary>
	internal unsafe static void ConstIteratorDec(std._Tree.const_iterator* self)
	{
		if (!IteratorBaseHasContainer((std._Iterator_base_aux*)self))
		{
			_invalid_parameter_noinfo();
		}
		if (*NodeIsNil((Node*)*(int*)((IntPtr)self + 4).ToPointer()) != 0)
		{
			*(int*)((IntPtr)self + 4).ToPointer() = *(int*)NodeRight((Node*)*(int*)((IntPtr)self + 4).ToPointer());
			if (*NodeIsNil((Node*)*(int*)((IntPtr)self + 4).ToPointer()) != 0)
			{
				_invalid_parameter_noinfo();
			}
		}
		else if (*NodeIsNil((Node*)*(int*)NodeLeft((Node*)*(int*)((IntPtr)self + 4).ToPointer())) == 0)
		{
			*(int*)((IntPtr)self + 4).ToPointer() = (int)TreeMax((Node*)*(int*)NodeLeft((Node*)*(int*)((IntPtr)self + 4).ToPointer()));
		}
		else
		{
			Node* parent;
			while (true)
			{
				parent = (Node*)*(int*)NodeParent((Node*)*(int*)((IntPtr)self + 4).ToPointer());
				if (*NodeIsNil(parent) != 0 || *(int*)((IntPtr)self + 4).ToPointer() != *(int*)NodeLeft(parent))
				{
					break;
				}
				*(int*)((IntPtr)self + 4).ToPointer() = (int)parent;
			}
			if (*NodeIsNil((Node*)*(int*)((IntPtr)self + 4).ToPointer()) != 0)
			{
				_invalid_parameter_noinfo();
			}
			else
			{
				*(int*)((IntPtr)self + 4).ToPointer() = (int)parent;
			}
		}
	}

	/// <summary>
	/// Incrementing the end position is rejected. Otherwise it takes the smallest node of the right
	/// subtree, or climbs while the current node is a right child; climbing past the root lands on
	/// the head, which is the end position.
	/// </summary>
	internal unsafe static void ConstIteratorInc(std._Tree.const_iterator* self)
	{
		if (!IteratorBaseHasContainer((std._Iterator_base_aux*)self))
		{
			_invalid_parameter_noinfo();
		}
		if (*NodeIsNil((Node*)*(int*)((IntPtr)self + 4).ToPointer()) != 0)
		{
			_invalid_parameter_noinfo();
		}
		else if (*NodeIsNil((Node*)*(int*)NodeRight((Node*)*(int*)((IntPtr)self + 4).ToPointer())) == 0)
		{
			*(int*)((IntPtr)self + 4).ToPointer() = (int)TreeMin((Node*)*(int*)NodeRight((Node*)*(int*)((IntPtr)self + 4).ToPointer()));
		}
		else
		{
			Node* parent;
			while (true)
			{
				parent = (Node*)*(int*)NodeParent((Node*)*(int*)((IntPtr)self + 4).ToPointer());
				if (*NodeIsNil(parent) != 0 || *(int*)((IntPtr)self + 4).ToPointer() != *(int*)NodeRight(parent))
				{
					break;
				}
				*(int*)((IntPtr)self + 4).ToPointer() = (int)parent;
			}
			*(int*)((IntPtr)self + 4).ToPointer() = (int)parent;
		}
	}

	/// <summary>
	/// Always returns 536870911.
	/// </summary>
	internal unsafe static uint AllocatorMaxSize(std.allocator* self)
	{
		uint count = 536870911u;
		uint maxSize;
		if (0u < count)
		{
			maxSize = count;
		}
		else
		{
			maxSize = 1u;
		}
		return maxSize;
	}

	internal unsafe static void NodeAllocatorDestroy(std.ip* self, Node* _Ptr)
	{
		NodeDestroy(_Ptr);
	}

	internal unsafe static std._Aux_cont* AuxAllocatorAllocate(std.io* self, uint _Count)
	{
		return AllocateAuxConts(_Count, null);
	}

	/// <summary>
	/// Needs 4 bytes between position and data size; on success the position moves by 4, and on a
	/// shortfall uint.MaxValue is returned with the position and *pArg unchanged.
	/// </summary>
	internal unsafe static uint ReadAlignedInt32(Parcel* self, int* pArg)
	{
		uint result;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + 4) <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			void* ptr = (byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer();
			*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + 4;
			*pArg = *(int*)ptr;
			result = 0u;
		}
		else
		{
			result = uint.MaxValue;
		}
		return result;
	}

	/// <summary>
	/// Same check with 8 bytes for the 64-bit value; ReadAlignedFloat and ReadAlignedDouble below
	/// follow the pattern with 4 and 8 bytes.
	/// </summary>
	internal unsafe static uint ReadAlignedInt64(Parcel* self, long* pArg)
	{
		uint result;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + 8) <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			byte* ptr = (byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer();
			*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + 8;
			*pArg = *(long*)ptr;
			result = 0u;
		}
		else
		{
			result = uint.MaxValue;
		}
		return result;
	}

	internal unsafe static uint ReadAlignedFloat(Parcel* self, float* pArg)
	{
		uint result;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + 4) <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			byte* ptr = (byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer();
			*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + 4;
			*pArg = *(float*)ptr;
			result = 0u;
		}
		else
		{
			result = uint.MaxValue;
		}
		return result;
	}

	internal unsafe static uint ReadAlignedDouble(Parcel* self, double* pArg)
	{
		uint result;
		if ((uint)(*(int*)((IntPtr)self + 16).ToPointer() + 8) <= (uint)(*(int*)((IntPtr)self + 8).ToPointer()))
		{
			byte* ptr = (byte*)*(int*)((IntPtr)self + 4).ToPointer() + *(int*)((IntPtr)self + 16).ToPointer();
			*(int*)((IntPtr)self + 16).ToPointer() = *(int*)((IntPtr)self + 16).ToPointer() + 8;
			*pArg = *(double*)ptr;
			result = 0u;
		}
		else
		{
			result = uint.MaxValue;
		}
		return result;
	}

	internal unsafe static std.iq* NodePtrAllocatorFrom(std.iq* self, std.allocator* other)
	{
		return self;
	}

	internal unsafe static void NodePtrDestroy(Node** _Ptr)
	{
	}

	/// <summary>
	/// Swapping a byte with itself is skipped.
	/// </summary>
	internal unsafe static void SwapBytes(sbyte* _Left, sbyte* _Right)
	{
		if (_Left != _Right)
		{
			sbyte temp = *_Left;
			*_Left = *_Right;
			*_Right = temp;
		}
	}

	internal unsafe static std.ip* NodeAllocatorFrom(std.ip* self, std.allocator* other)
	{
		return self;
	}

	/// <summary>
	/// Stores the value of _Val into the slot at _Ptr; the placement new allocates nothing.
	/// </summary>
	internal unsafe static void NodePtrConstruct(Node** _Ptr, Node** _Val)
	{
		Node** ptr = (Node**)@new(4u, (void*)_Ptr);
		if (ptr != null)
		{
			*(int*)ptr = *(int*)_Val;
		}
	}

	internal unsafe static void NodeDestroy(Node* _Ptr)
	{
	}

	internal unsafe static std.io* AuxAllocatorFrom(std.io* self, std.allocator* other)
	{
		return self;
	}

	internal unsafe static std.pair* IteratorArrow(std._Tree.iterator* self)
	{
		return IteratorDeref(self);
	}

	internal unsafe static std._Tree.iterator* IteratorPreIncrement(std._Tree.iterator* self)
	{
		ConstIteratorPreIncrement((std._Tree.const_iterator*)self);
		return self;
	}

	internal static int MyCallback()
	{
		return 1;
	}

	/// <summary>
	/// A null record is ignored. Each listed pointer word is passed to free only when non-zero, and
	/// the record itself is freed last, so each of those words must be null or a malloc'd block.
	/// </summary>
	internal unsafe static void FreeVIDEOINFONEW(VideoInfoQuality* ptr)
	{
		if (ptr != null)
		{
			if (*(int*)((IntPtr)ptr + 44).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 44).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 28).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 28).ToPointer());
			}
			if (*(int*)ptr != 0)
			{
				free((void*)*(int*)ptr);
			}
			if (*(int*)((IntPtr)ptr + 8).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 8).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 56).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 56).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 60).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 60).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 20).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 20).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 40).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 40).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 36).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 36).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 52).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 52).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 16).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 16).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 68).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 68).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 4).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 4).ToPointer());
			}
			if (*(int*)((IntPtr)ptr + 12).ToPointer() != 0)
			{
				free((void*)*(int*)((IntPtr)ptr + 12).ToPointer());
			}
			free(ptr);
		}
	}

	/// <summary>
	/// Tudou lookups go through the YouKu functions with the same argument.
	/// </summary>
	internal unsafe static sbyte* getvideoUrlByVideoId_vcode_Tudou(sbyte* videoId)
	{
		return getVideoUrlByVideoId_YouKu(videoId);
	}

	internal unsafe static void getVideoUrlQuality_vcode_Tudou(VideoInfoQuality* node)
	{
		getVideoUrlQuality_YouKu(node);
	}

	/// <summary>
	/// Same count as Utf16Length.
	/// </summary>
	internal unsafe static int Utf16StrLen(ushort* utf16)
	{
		ushort* start = utf16;
		ushort ch;
		do
		{
			ch = *utf16;
			utf16++;
		}
		while (ch != 0);
		return (int)(utf16 - start - 1);
	}

	/// <summary>
	/// With -1 as the input length the first call returns the byte count needed including the
	/// terminator; one extra zeroed byte is allocated, and the second call fills the buffer. A null
	/// input returns null; the result is malloc'd and released with free.
	/// </summary>
	internal unsafe static sbyte* TransformUnicodeToUTF8M(char* _str)
	{
		sbyte* result = null;
		int size = 0;
		if (_str != null)
		{
			size = WideCharToMultiByte(65001u, 0u, _str, -1, null, 0, null, null);
			result = (sbyte*)malloc((uint)(size + 1));
			memset(result, 0, (uint)(size + 1));
			WideCharToMultiByte(65001u, 0u, _str, -1, result, size, null, null);
		}
		return result;
	}

	/// <summary>
	/// Same two-pass pattern, counting 16-bit characters, so the buffer holds (size + 1) * 2 bytes.
	/// </summary>
	internal unsafe static char* TransformUTF8ToUnicodeM(sbyte* _str)
	{
		char* result = null;
		int size = 0;
		if (_str != null)
		{
			size = MultiByteToWideChar(65001u, 0u, _str, -1, null, 0);
			result = (char*)malloc((uint)((size + 1) * 2));
			memset(result, 0, (uint)((size + 1) * 2));
			MultiByteToWideChar(65001u, 0u, _str, -1, result, size);
		}
		return result;
	}

	/// <summary>
	/// Same as TransformUTF8ToUnicodeM but with code page 0 for the input.
	/// </summary>
	internal unsafe static char* TransformANSIToUnicodeM(sbyte* _str)
	{
		char* result = null;
		int size = 0;
		if (_str != null)
		{
			size = MultiByteToWideChar(0u, 0u, _str, -1, null, 0);
			result = (char*)malloc((uint)((size + 1) * 2));
			memset(result, 0, (uint)((size + 1) * 2));
			MultiByteToWideChar(0u, 0u, _str, -1, result, size);
		}
		return result;
	}

	/// <summary>
	/// Same as TransformUnicodeToUTF8M but with code page 0 for the output.
	/// </summary>
	internal unsafe static sbyte* TransformUnicodeToANSIM(char* _str)
	{
		sbyte* result = null;
		int size = 0;
		if (_str != null)
		{
			size = WideCharToMultiByte(0u, 0u, _str, -1, null, 0, null, null);
			result = (sbyte*)malloc((uint)(size + 1));
			memset(result, 0, (uint)(size + 1));
			WideCharToMultiByte(0u, 0u, _str, -1, result, size, null, null);
		}
		return result;
	}

	/// <summary>
	/// Counts the characters first, allocates that many plus two 16-bit units, and decodes one-,
	/// two- and three-byte sequences into single units. On return *ccUtf16Text holds the units
	/// written. C3 A9 becomes the unit 0x00E9, and E4 B8 AD becomes 0x4E2D.
	/// </summary>
	internal unsafe static ushort* UTF8toUTF16(byte* utf8Text, uint* ccUtf16Text)
	{
		if (utf8Text == null)
		{
			return null;
		}
		uint remaining = strlen((sbyte*)utf8Text);
		*ccUtf16Text = UTF8toUTF16CharCount(utf8Text, remaining);
		uint count = *ccUtf16Text + 2;
		// The byte size saturates at uint.MaxValue when doubling the count would overflow.
		uint size = (count <= 2147483647u) ? count * 2u : uint.MaxValue;
		ushort* result = (ushort*)NewArray(size);
		memset(result, 0, (*ccUtf16Text + 1) * 2);
		ushort* dest = result;
		uint total = *ccUtf16Text;
		while (remaining > 0u && *ccUtf16Text > 0u)
		{
			// Decoding stops at the first lead byte that is not one of these three forms or whose
			// continuation bytes are missing, the same place UTF8toUTF16CharCount stopped
			// counting.
			if ((*utf8Text & 0x80) == 0)
			{
				*dest = *utf8Text;
				remaining--;
				utf8Text++;
			}
			else if ((*utf8Text & 0xE0) == 0xC0)
			{
				if (remaining < 2u || (utf8Text[1] & 0xC0) != 0x80)
				{
					break;
				}
				*dest = (ushort)(((*utf8Text & 0x1F) << 6) | (utf8Text[1] & 0x3F));
				remaining -= 2u;
				utf8Text += 2;
			}
			else if ((*utf8Text & 0xF0) == 0xE0)
			{
				if (remaining < 3u || (utf8Text[1] & 0xC0) != 0x80 || (utf8Text[2] & 0xC0) != 0x80)
				{
					break;
				}
				*dest = (ushort)(((*utf8Text & 0x1F) << 12) | ((utf8Text[1] & 0x3F) << 6) | (utf8Text[2] & 0x3F));
				remaining -= 3u;
				utf8Text += 3;
			}
			else
			{
				break;
			}
			(*ccUtf16Text)--;
			dest++;
		}
		*ccUtf16Text = total - *ccUtf16Text;
		return result;
	}

	/// <summary>
	/// Counts characters over at most cbUtf8Text bytes and stops early at the first sequence it
	/// cannot decode, so the count covers only the valid prefix.
	/// </summary>
	internal unsafe static uint UTF8toUTF16CharCount(byte* utf8Text, uint cbUtf8Text)
	{
		if (utf8Text == null)
		{
			return 0u;
		}
		uint count = 0u;
		while (cbUtf8Text > 0u)
		{
			if ((*utf8Text & 0x80) == 0)
			{
				cbUtf8Text--;
				utf8Text++;
			}
			else if ((*utf8Text & 0xE0) == 0xC0)
			{
				if (cbUtf8Text < 2u || (utf8Text[1] & 0xC0) != 0x80)
				{
					break;
				}
				cbUtf8Text -= 2u;
				utf8Text += 2;
			}
			else if ((*utf8Text & 0xF0) == 0xE0)
			{
				if (cbUtf8Text < 3u || (utf8Text[1] & 0xC0) != 0x80 || (utf8Text[2] & 0xC0) != 0x80)
				{
					break;
				}
				cbUtf8Text -= 3u;
				utf8Text += 3;
			}
			else
			{
				break;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// Sizes the output with UTF16toUTF8ByteCount, allocates one byte more, zeroed, and writes one,
	/// two or three bytes per unit. On return *cbUtf8Text holds the bytes written; 0x00E9 becomes
	/// C3 A9.
	/// </summary>
	internal unsafe static byte* UTF16toUTF8(ushort* utf16Text, uint* cbUtf8Text)
	{
		if (utf16Text == null)
		{
			return null;
		}
		uint remaining = (uint)Utf16StrLen(utf16Text);
		*cbUtf8Text = UTF16toUTF8ByteCount(utf16Text, remaining);
		byte* result = (byte*)NewArray(*cbUtf8Text + 1);
		memset(result, 0, *cbUtf8Text + 1);
		byte* dest = result;
		uint total = *cbUtf8Text;
		while (remaining > 0u)
		{
			ushort ch = *utf16Text;
			if ((ch & 0xFF80) == 0)
			{
				if (*cbUtf8Text < 1u)
				{
					break;
				}
				*dest = (byte)ch;
				*cbUtf8Text -= 1u;
				dest++;
			}
			else if ((ch & 0xF800) == 0)
			{
				if (*cbUtf8Text < 2u)
				{
					break;
				}
				dest[0] = (byte)(0xC0 | (ch & 0x7C0) >> 6);
				dest[1] = (byte)(0x80 | ch & 0x3F);
				*cbUtf8Text -= 2u;
				dest += 2;
			}
			else if (*cbUtf8Text >= 3u)
			{
				// Every unit from 0x800 upward, surrogate halves included, takes three bytes.
				dest[0] = (byte)(0xE0 | (ch & 0xF000) >> 12);
				dest[1] = (byte)(0x80 | (ch & 0xFC0) >> 6);
				dest[2] = (byte)(0x80 | ch & 0x3F);
				*cbUtf8Text -= 3u;
				dest += 3;
			}
			else
			{
				break;
			}
			remaining--;
			utf16Text++;
		}
		*cbUtf8Text = total - *cbUtf8Text;
		return result;
	}

	/// <summary>
	/// One byte below 0x80, two below 0x800, three otherwise: "a", U+00E9 and U+4E2D together need
	/// 6 bytes.
	/// </summary>
	internal unsafe static uint UTF16toUTF8ByteCount(ushort* utf16Text, uint ccUtf16Text)
	{
		if (utf16Text == null)
		{
			return 0u;
		}
		uint count = 0u;
		while (ccUtf16Text > 0u)
		{
			if ((*utf16Text & 0xFF80) == 0)
			{
				count += 1u;
			}
			else if ((*utf16Text & 0xF800) == 0)
			{
				count += 2u;
			}
			else
			{
				count += 3u;
			}
			ccUtf16Text--;
			utf16Text++;
		}
		return count;
	}
}
