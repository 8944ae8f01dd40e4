using System.Collections.Generic;

namespace Managers
{
    /// <summary>
    /// A first-in first-out queue; Synchronized wraps one so that several threads can share it.
    /// </summary>
    public class CustomQueue
    {
        private Queue<object> items = new Queue<object>();

        public virtual int Count
        {
            get { return items.Count; }
        }

        public virtual void Enqueue(object item)
        {
            items.Enqueue(item);
        }

        public virtual object Dequeue()
        {
            return items.Dequeue();
        }

        public static CustomQueue Synchronized(CustomQueue queue)
        {
            return new SynchronizedQueue(queue);
        }

        private class SynchronizedQueue : CustomQueue
        {
            private CustomQueue queue;

            public SynchronizedQueue(CustomQueue queue)
            {
                this.queue = queue;
            }

            public override int Count
            {
                get { lock (queue) return queue.Count; }
            }

            public override void Enqueue(object item)
            {
                lock (queue) queue.Enqueue(item);
            }

            public override object Dequeue()
            {
                lock (queue) return queue.Dequeue();
            }
        }
    }
}
