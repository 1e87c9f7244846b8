/*
 * Bundles the wait handles that coordinate threads around a search and collects its results.
 * SyncEvents holds one auto-reset event for new items and manual-reset events for stop, no more
 * items, finalize and completed. EventArray lists them in Idx order, so an index returned by
 * WaitHandle.WaitAny maps straight to Idx. ListOfFoundItems adds IFound results under a lock and
 * sets the new-item event on each Add.
 */
using Excel = Microsoft.Office.Interop.Excel;
using RenreVex.Properties;
using System.Threading;
using System.Collections.Generic;

namespace RenreVex
{
  public class SyncEvents
  {
    /// <summary>
    /// The order must match m_all_events; count equals the number of handles, five.
    /// </summary>
    public enum Idx { item, stop, no_more, finalize, completed, count };
    
    private WaitHandle[] m_all_events;            //  all events
    
    /// <summary>
    /// Auto-reset: several Adds before a wait collapse into one signal, so a waiter should process
    /// every item present rather than one per signal.
    /// </summary>
    private EventWaitHandle m_new_item = new AutoResetEvent(false);
    /// <summary>
    /// Manual-reset handles stay signalled until reset, so every waiter sees them.
    /// </summary>
    private EventWaitHandle m_stop = new ManualResetEvent(false);
    private EventWaitHandle m_no_more = new ManualResetEvent(false);
    private EventWaitHandle m_finalize = new ManualResetEvent(false);
    private EventWaitHandle m_completed = new ManualResetEvent(false);
    
    public SyncEvents()
    {
      m_all_events = new WaitHandle[] { m_new_item, m_stop, m_no_more, m_finalize, m_completed };
    }

    public EventWaitHandle NewItemEvent
    {
        get
        {
            return m_new_item;
        }
    }

    public EventWaitHandle StopEvent
    {
      get
      {
        return m_stop;
      }
    }

    public EventWaitHandle NoMoreItemsEvent
    {
      get
      {
        return m_no_more;
      }
    }

    public EventWaitHandle FinalizeEvent
    {
      get
      {
        return m_finalize;
      }
    }

    public EventWaitHandle CompletedEvent
    {
      get
      {
        return m_completed;
      }
    }

    public WaitHandle[] EventArray
    {
      get
      {
        return m_all_events;
      }
    }
  }

  public class ListOfFoundItems
  {
    EventWaitHandle m_new_item_event;
    List<IFound> m_all_found_items;

    public ListOfFoundItems(EventWaitHandle new_item_event) 
    {
      m_new_item_event = new_item_event;
      m_all_found_items = new List<IFound>(256);
    }

    public List<IFound> Summary
    {
      get
      {
        return m_all_found_items;
      }
      set
      {
        m_all_found_items = value;
      }
    }

    /// <summary>
    /// Counts matched properties, not items: two items with 3 and 1 target properties give 4.
    /// </summary>
    public int Count
    {
      get
      {
        int count;
        lock (m_all_found_items)
        {
          count = 0;
          foreach (IFound found_item in m_all_found_items)
            count += found_item.TargetPropsList.Count;
        }
        return count;
      }
    }

    public void Add(IFound found_item)
    {
      lock (m_all_found_items)
      {
        m_all_found_items.Add(found_item);
        // Set inside the lock, so a thread woken by the event finds the new item already in the
        // list.
        m_new_item_event.Set();
      }

    }

    public void Clear()
    {
      m_all_found_items.Clear();
    }
  }

}
