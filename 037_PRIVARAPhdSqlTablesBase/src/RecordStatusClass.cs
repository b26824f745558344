/*
 * Base for records that keep a RecordStatus and raise a list-changed event through the shared
 * event manager; the event and sender names come from the type argument's name.
 */
using System;
using System.Collections.Generic;
using PRIVARA.EventManager;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
	public class RecordStatusClass<t>
	{
		protected string EventName;
		protected string SenderName;

		private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;
		private PhdDbEventArgs<t> args;

		protected RecordStatus status;

		protected RecordStatusClass()
		{
			buildEvents();
		}

		protected void SetStatus(t struc, RecordStatus stat)
		{
			// Clean is stored without an event. A different non-Clean value fires an event but is
			// not stored while the status is Insert, so Insert followed by Update stays Insert.
			bool fireEvent = false;

			if (stat == RecordStatus.Clean)
			{
				status = stat;
				return;
			}

			if (status != stat)
			{
				fireEvent = true;
			}

			if (status != RecordStatus.Insert)
			{
				status = stat;
			}

			if (fireEvent == true)
			{
				FireChangeEvent(struc);
			}
		}

		protected void FireChangeEvent(t struc)
		{
			args = new PhdDbEventArgs<t>(struc, SenderName);
			evMgr.Fire(EventName, this, args);
		}

		private void buildEvents()
		{
			string fullTypeName = typeof(t).ToString();

			// ProdStreamDeckStruc loses its namespace, then "Struc", giving sender ProdStreamDeck
			// and event ProdStreamDeckListChanged.
			int lastPeriod = fullTypeName.LastIndexOf(".");
			fullTypeName = fullTypeName.Remove(0, lastPeriod + 1);
			if (fullTypeName.Contains("Struc"))
			{
				fullTypeName = fullTypeName.Substring(0, fullTypeName.Length - 5);
			}
			else
			{
				fullTypeName = fullTypeName.Substring(0, fullTypeName.Length - 1);
			}

			SenderName = fullTypeName.Trim();
			EventName = SenderName + "ListChanged";

		}
	}
}
