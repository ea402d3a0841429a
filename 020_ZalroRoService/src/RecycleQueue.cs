/*
 * Keeps a bounded, synchronized queue of T objects and reuses them instead of allocating new ones.
 * Dequeued items go to a recycle pool. Enqueue takes the oldest entry when full, otherwise a
 * pooled item, otherwise a fresh instance, then has the subclass fill it from P through
 * InitializeData. RecycleQueue<T> covers the case where the parameter type is the item type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZalroRo.Service
{
    public abstract class RecycleQueue<T, P>
    {

        public int DataCount { get { return queue_.Count; } }

        public int StorableMaxSize { get { return storableMaxSize_; } }

        private Queue queue_;
        private Queue recycleObjQueue_;
        private int storableMaxSize_;

        public RecycleQueue(int storableMaxSize)
        {
            storableMaxSize_ = storableMaxSize;
            queue_ = Queue.Synchronized(new Queue(storableMaxSize));
            recycleObjQueue_ = Queue.Synchronized(new Queue(storableMaxSize));
        }

        public virtual bool IsFull
        {
            get
            {
                return storableMaxSize_ == queue_.Count;
            }
        }

        public T Dequeue()
        {
            T data = (T)queue_.Dequeue();
            // The returned object also sits in the pool, so a later Enqueue may re-initialize it
            // while the caller still holds it.
            recycleObjQueue_.Enqueue(data);
            return data;
        }
        
        public T Enqueue(P param)
        {
            T data = default(T);
            // When full, the oldest item is evicted and reused: with max size 3, A,B,C becomes
            // B,C,A after Enqueue, with A re-initialized.
            if (storableMaxSize_ <= queue_.Count)
            {
                data = (T)queue_.Dequeue();
            }
            else if (0 < recycleObjQueue_.Count)
            {
                data = (T)recycleObjQueue_.Dequeue();
            }
            else
            {
                data = CreateNewData();
            }
            InitializeData(data, param);
            queue_.Enqueue(data);

            return data;
        }

        private T CreateNewData()
        {
            // T needs a public parameterless constructor, otherwise this throws at run time.
            return (T)Activator.CreateInstance(typeof(T));
        }

        public abstract void InitializeData(T data, P param);

        public List<T> ToList()
        {
            List<T> list = new List<T>();
            foreach (T item in queue_.ToArray())
            {
                list.Add(item);
            }
            return list;
        }

        public List<T> ToLatestList(int size)
        {
            List<T> list = new List<T>();
            object[] dataArray = queue_.ToArray();
            // Starts at Length minus size, clamped to 0: 5 items with size 2 gives indices 3 and
            // 4, oldest first.
            for(int i = Math.Max(dataArray.Length-size, 0); i < dataArray.Length; i++)
            {
                list.Add((T)dataArray[i]);
            }
            return list;

        }

    }

    public abstract class RecycleQueue<T> : RecycleQueue<T, T>
    {
        public RecycleQueue(int storableMaxSize) : base(storableMaxSize) { }
    }

}
