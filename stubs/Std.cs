// Stand-in for the MSVC STL (checked iterators) that the C++ module was built with: the
// std types it names, sized for the 32-bit layout, and the template members that Module1
// calls but does not hold. List nodes are next (+0), prev (+4), value (+8).
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 28)] public struct l { }                    // string
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct exception { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct _Iterator_base_aux { }   // +0 aux container
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct _Container_base_aux { }  // +0 owned aux container
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct _Aux_cont { }            // +0 container

    // list<s_QS_DeviceInfo>
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct h
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)] public struct i { }
        [StructLayout(LayoutKind.Sequential, Size = 8)] public struct j { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct m
    {
        [StructLayout(LayoutKind.Sequential, Size = 540)] public struct _Node { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct n { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct s { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct u { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct v { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct w { }

    // list<CbmBookmarkBase.Message*>
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct bs
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)] public struct de { }
        [StructLayout(LayoutKind.Sequential, Size = 8)] public struct df { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 28)] public struct bt { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] public struct bu { }
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct bv
    {
        [StructLayout(LayoutKind.Sequential, Size = 12)] public struct _Node { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 8)] public struct bw { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct bx { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct bz { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct ca { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct CopyAssignHelperA { }

    // list<EventHandler*>
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct dg
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)] public struct dh { }
        [StructLayout(LayoutKind.Sequential, Size = 8)] public struct di { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 28)] public struct dl { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] public struct dm { }
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct dn
    {
        [StructLayout(LayoutKind.Sequential, Size = 12)] public struct _Node { }
    }
    [StructLayout(LayoutKind.Sequential, Size = 8)] public struct dp { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct dq { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct dr { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct CopyAssignHelperB { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct ds { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct du { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct dv { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct dw { }
}

internal partial class Module1
{
    // construct a copy of a device info in place
    internal static unsafe void ConstructDeviceInfo(s_QS_DeviceInfo* _Ptr, s_QS_DeviceInfo* _Val)
    {
        s_QS_DeviceInfo* pPlace = (s_QS_DeviceInfo*)PlacementNew(532u, (void*)_Ptr);
        if (pPlace != null)
        {
            CopyMemory((void*)pPlace, (void*)_Val, 532u);
        }
    }

    // allocate list nodes
    internal static unsafe std.m._Node* NewDeviceInfoNodes(uint _Count, std.m._Node* _Hint)
    {
        // The count times the node size is multiplied in unchecked 32-bit arithmetic with no
        // limit, so a count such as 0x800000 times 540 wraps to 234881024 bytes. MSVC's allocator
        // instead throws bad_alloc when the product would not fit in size_t. The same holds for
        // the other node and aux-container allocations below.
        return (std.m._Node*)AllocateMemory(_Count * 540u);
    }

    internal static unsafe std.bv._Node* NewMessageNodes(uint _Count, std.bv._Node* _Hint)
    {
        return (std.bv._Node*)AllocateMemory(_Count * 12u);
    }

    internal static unsafe std.dn._Node* NewHandlerNodes(uint _Count, std.dn._Node* _Hint)
    {
        return (std.dn._Node*)AllocateMemory(_Count * 12u);
    }

    internal static unsafe std._Aux_cont* NewAuxContainers(uint _Count, std._Aux_cont* _Hint)
    {
        return (std._Aux_cont*)AllocateMemory(_Count * 4u);
    }

    // the container that an iterator belongs to
    internal static unsafe std._Container_base_aux* GetIteratorContainer(std._Iterator_base_aux* @this)
    {
        std._Aux_cont* pAux = *((std._Aux_cont**)@this);
        return (pAux == null) ? null : GetAuxContainer(pAux);
    }

    // list front
    internal static unsafe CbmBookmarkBase.Message** GetMessageListFront(std.bs* @this)
    {
        std.bs.df itBegin;
        CreateMessageListBegin(@this, &itBegin);
        return GetMessageListIteratorValue(&itBegin);
    }

    // list pop front
    internal static unsafe void PopMessageListFront(std.bs* @this)
    {
        std.bv._Node* pHead = *((std.bv._Node**)((nint)@this + 20));
        std.bv._Node* pNode = *GetMessageNodeNext(pHead);
        *GetMessageNodeNext(pHead) = *GetMessageNodeNext(pNode);
        *GetMessageNodePrev(*GetMessageNodeNext(pNode)) = pHead;
        DestroyMessageNodeValue((std.bz*)((nint)@this + 8), pNode);
        FreeMessageNode((std.bz*)((nint)@this + 8), pNode, 1u);
        *((int*)((nint)@this + 24)) = *((int*)((nint)@this + 24)) - 1;
    }

    // list storage destructors: free the owned aux container
    internal static unsafe void FreeMessageListAux(std.bw* @this)
    {
        FreeAuxContainer((std.bx*)((nint)@this + 4), *((std._Aux_cont**)@this), 1u);
    }

    internal static unsafe void FreeHandlerListAux(std.dp* @this)
    {
        FreeAuxContainer((std.bx*)((nint)@this + 4), *((std._Aux_cont**)@this), 1u);
    }
}
