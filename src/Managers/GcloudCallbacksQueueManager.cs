/*
 * Lets other threads hand actions to AddCallbackToQueue, which stores them in a queue wrapped by
 * Queue.Synchronized; Update on the main loop then runs every queued action each frame.
 */
using UnityEngine;
using Managers;
using System;
using System.Collections;

namespace Managers
{
    /// <summary>
    /// 管理需要回调主线程的回调队列
    /// </summary>
    public class GcloudCallbacksQueueManager : Singleton<GcloudCallbacksQueueManager>
    {

        Queue actionQueue = Queue.Synchronized(new Queue());

        /// <summary>
        /// 在里面执行action队列里传过来的参数
        /// </summary>
        void Update()
        {
            // Loops until empty, so actions enqueued while draining also run this frame.
            while (actionQueue.Count > 0)
            {
                try
                {
                    System.Action method = actionQueue.Dequeue() as System.Action;
                    method();
                }
                catch(Exception ex)
                {
                    // A throwing or null entry is logged and skipped, and the remaining actions
                    // still run.
                    Debug.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            }
        }

        public void AddCallbackToQueue(System.Action action)
        {
            actionQueue.Enqueue(action);
        }
    }
}
