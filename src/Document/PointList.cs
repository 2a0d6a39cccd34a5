/*
 * Wraps a native list of Point values, exposing indexed access, Count and the usual Add, Set,
 * RemoveAt, Clear and Resize operations, each forwarded to the native list with its status
 * checked. Nothing is cached on the managed side, so Count and the indexer reflect the native list
 * at the moment of the call. For data binding it implements IListSource by copying every element
 * into a BindingList snapshot. Enumeration is delegated to PointListEnumerator. Instances created
 * here own and free their native list; instances built from a nonzero handle do not.
 */
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace galnerix.Document
{
    public class PointList : System.IDisposable, IEnumerable, IListSource
    {
        static PointList()
        {
            DocumentAssembly.Initialize(null);
        }

        protected System.IntPtr handle = System.IntPtr.Zero;
        /// <summary>
        /// Ownership flag: true releases the native list on Dispose, false leaves a handle supplied
        /// from outside untouched.
        /// </summary>
        protected bool disposable = true;

        #region Marshaling APIs

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_Initialize(out System.IntPtr phPointList);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_Dispose(out System.IntPtr phPointList);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_CopyTo(System.IntPtr hPointListSrc, System.IntPtr hPointListDst);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_Clear(System.IntPtr hpointList);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_Add(System.IntPtr hpointList, ref Point pointItem);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_Get(System.IntPtr hpointList, int index, out Point pointItem);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_Set(System.IntPtr hpointList, int index, ref Point pointItem);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_GetCount(System.IntPtr hpointList, out int count);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_RemoveAt(System.IntPtr hpointList, int index);

        [DllImport("id3Document.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int id3DocumentPointList_Resize(System.IntPtr hpointList, int newSize);
        #endregion Marshaling APIs

        public PointList()
        {
            var hr = id3DocumentPointList_Initialize(out handle);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        public PointList(System.IntPtr handle)
        {
            this.handle = handle;
            disposable = (handle == System.IntPtr.Zero);
        }

        public void Dispose()
        {
            if (disposable)
            {
                id3DocumentPointList_Dispose(out handle);
                System.GC.SuppressFinalize(this);
            }
        }

        ~PointList()
        {
            Dispose();
        }

        #region Clonable

        /// <summary>
        /// Copies into a separately created native list that the returned object owns and must
        /// dispose.
        /// </summary>
        public object Clone()
        {
            var pointList = new PointList();
            var hr = id3DocumentPointList_CopyTo(handle, pointList.Handle);
            if (hr != 0)
                throw new DocumentException(hr);
            return pointList;
        }

        #endregion Clonable

        #region Properties

        public System.IntPtr Handle { get { return handle; } }

        /// <summary>
        /// The indexer is shorthand for Get and Set, so each access is a separate native call, and
        /// any nonzero status for the given index surfaces as DocumentException.
        /// </summary>
        public Point this[int i]
        {
            get { return Get(i); }
            set { Set(i, value); }
        }

        public int Count { get { return GetCount(); } }

        #endregion Properties

        #region Collection
        public void Clear()
        {
            var hr = id3DocumentPointList_Clear(handle);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        public void Add(Point pointItem)
        {
            var hr = id3DocumentPointList_Add(handle, ref pointItem);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        public Point Get(int index)
        {
            var pointItem = new Point();
            var hr = id3DocumentPointList_Get(handle, index, out pointItem);
            if (hr != 0)
                throw new DocumentException(hr);
            return pointItem;
        }

        public void Set(int index, Point pointItem)
        {
            var hr = id3DocumentPointList_Set(handle, index, ref pointItem);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        public int GetCount()
        {
            var hr = id3DocumentPointList_GetCount(handle, out int count);
            if (hr != 0)
                throw new DocumentException(hr);
            return count;
        }

        public void RemoveAt(int index)
        {
            var hr = id3DocumentPointList_RemoveAt(handle, index);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        /// <summary>
        /// Sets the length in one native call instead of repeated Add or RemoveAt; what fills any
        /// new slots is decided by the native list.
        /// </summary>
        public void Resize(int newSize)
        {
            var hr = id3DocumentPointList_Resize(handle, newSize);
            if (hr != 0)
                throw new DocumentException(hr);
        }

        // IEnumerable

        public IEnumerator GetEnumerator() { return new PointListEnumerator(this); }

        // IListSource

        bool IListSource.ContainsListCollection
        {
            // False tells binders that GetList returns the points themselves rather than a
            // collection of lists.
            get { return (false); }
        }

        IList IListSource.GetList()
        {
            var list = new System.ComponentModel.BindingList<Point>();
            // Count is read once before the loop, so the snapshot holds exactly the elements
            // present at that moment. With three points, Get is called for 0, 1 and 2, and the
            // BindingList gets three items. Adding to or removing from the returned BindingList
            // does not change this native list.
            for (int i = 0, count = GetCount(); i < count; ++i)
            {
                list.Add(Get(i));
            }
            return (list);
        }

        #endregion Collection
    }
}
