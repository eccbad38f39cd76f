/*
 * Keeps a short-lived text feed of kill and global feed messages and mirrors it into text rows
 * under a grid. Start subscribes AddMessage to both server events, so each incoming message is
 * appended to the shared list and the rows are rebuilt at once. Each frame TickFeed ages every
 * message by the frame time and drops those whose life has run out, rebuilding the rows again on
 * each removal. Awake must create the list before Start subscribes.
 */
using Landfall.TABG.UI;
using Landfall.TABG.Gameplay;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Landfall.Network
{
    public class FeedMessage
    {
        public string Message
        {
            get; private set;
        }

        public float Life
        {
            get; private set;
        }

        public FeedMessage(string msgBody)
        {
            Message = msgBody;
            Life = FeedManager.FEED_MSG_LIFE;
        }

        public void Tick(float tick)
        {
            Life -= tick;
        }
    }
    
    public class FeedManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds a message stays in the feed; Tick subtracts frame time from this starting value.
        /// </summary>
        internal const float FEED_MSG_LIFE = 5f;

        private List<FeedMessage> m_FeedMessages;

        [SerializeField] private Transform m_FeedGrid;

        private void Awake()
        {
            m_FeedMessages = new List<FeedMessage>();
        }

        private void Start()
        {
            // The kill count passed with a kill event is discarded; only the text reaches the
            // feed.
            PhotonServerHandler.instance.AddOnKillEvent((message, kills) => AddMessage(message));
            PhotonServerHandler.instance.AddOnGlobalFeedChangedAction(AddMessage);
        }

        private void Update()
        {
            TickFeed();
        }

        private void TickFeed()
        {
            FeedMessage msg;

            // Loop backwards
            for (int i = m_FeedMessages.Count - 1; i >= 0; i--)
            {
                // Walking from the end keeps indices valid when RemoveMessage shrinks the list
                // mid-loop; going forward would skip the message after each removed one.
                msg = m_FeedMessages[i];
                msg.Tick(Time.deltaTime);

                if (msg.Life <= 0f)
                    RemoveMessage(msg);
            }
        }

        private void RemoveMessage(FeedMessage msg)
        {
            m_FeedMessages.Remove(msg);
            FeedUpdated();
        }

        public void AddMessage(string newMsg)
        {
            FeedMessage msg = new FeedMessage(newMsg);
            m_FeedMessages.Add(msg);

            FeedUpdated();
        }

        private void FeedUpdated()
        {
            // One text row under the grid per message, newest last; spare rows are hidden.
            int row = 0;
            foreach (var model in m_FeedMessages)
            {
                // Rows are reused by position; a new row is created only when there are more
                // messages than children, e.g. a third message with two existing rows adds one.
                if (row == m_FeedGrid.childCount)
                {
                    new GameObject("FeedMessage", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(m_FeedGrid, false);
                }
                Transform line = m_FeedGrid.GetChild(row++);
                line.GetComponent<TextMeshProUGUI>().text = model.Message;
                line.gameObject.SetActive(true);
            }
            // Rows beyond the message count stay under the grid but are hidden, so later messages
            // can reuse them.
            for (; row < m_FeedGrid.childCount; row++)
            {
                m_FeedGrid.GetChild(row).gameObject.SetActive(false);
            }
        }
    }
}
