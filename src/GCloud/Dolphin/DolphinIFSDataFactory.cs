/*
 * Creates the IFS data manager: each call builds a new DolphinIFSDataImp, stores it in the field
 * and returns it.
 */
using UnityEngine;


namespace GCloud.Dolphin
{
	public class DolphinIFSDataFactory
	{
		private IDolphinIFSDataInterface mDolphinDataIfsMgr = null;
		public DolphinIFSDataFactory()
		{

		}

		public IDolphinIFSDataInterface CreateDolphinDataMgr()
		{
			mDolphinDataIfsMgr = new DolphinIFSDataImp();
			return mDolphinDataIfsMgr;
		}
	}
}
