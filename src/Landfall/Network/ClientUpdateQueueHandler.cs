/*
 * Buffers incoming ClientPackage items until Run hands each one to the handler in arrival order.
 * Once 5 items pile up before a Run, the whole backlog is discarded.
 */
using System;
using System.Collections.Generic;

namespace Landfall.Network
{
	public class ClientUpdateQueueHandler
	{
		private const int THRESHOLD_VALUE = 5;

		private const float TICK_RATE = 1f;

		private float m_RecieveRate;

		private float m_TickCounter;

		private Queue<ClientPackage> m_MsgQueue;

		private Action<ClientPackage> m_HandleAction;

		public ClientUpdateQueueHandler(Action<ClientPackage> handleFunc)
		{
			m_RecieveRate = 1f;
			m_TickCounter = 0f;
			m_HandleAction = handleFunc;
			m_MsgQueue = new Queue<ClientPackage>();
		}

		public void Enque(ClientPackage data)
		{
			m_MsgQueue.Enqueue(data);
			// The clear happens after enqueuing, so the item that reaches the threshold is dropped
			// along with the rest.
			if (m_MsgQueue.Count >= THRESHOLD_VALUE)
			{
				m_MsgQueue.Clear();
			}
		}

		public void Run()
		{
			while (m_MsgQueue.Count > 0)
			{
				ClientPackage package = m_MsgQueue.Dequeue();
				m_HandleAction(package);
			}
		}
	}
}
