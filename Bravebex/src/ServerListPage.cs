/*
 * Popup listing game servers. Each entry copies the server list and calls UpdateItem, which
 * creates a ServerEntryCtrl only for entries not yet shown, then refreshes every control. Controls
 * persist in ctrlItems across entries, so re-entering adds only new servers.
 */
using UnityEngine;
using System.Collections.Generic;

using IxvaZo;

public class ServerListPage : BasePage
{
	public GameObject serverItemPrefab;
	
	public GameObject pageNode;
	
	public UIGrid serverGrid;
	
	List<ServerEntryCtrl> ctrlItems = new List<ServerEntryCtrl>();
	
	public static ServerListPage Inst = null;
	
	public override void Awake()
	{
		// Inst is set before base.Awake, so it is already assigned during the base setup.
		Inst = this;
		
		base.Awake();
	}
	
	public void OnShowServerListPage()
	{
		m_PageManager.PopUp(Inst);
	}
	
	public void OnHideServerListPage()
	{
		m_PageManager.GoBack();
	}
	
	protected override void OnEnterEnd()
	{
		base.OnEnterEnd();
		
		Dirty = true;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		
		///------更新服务器列表-------
		List<QsServerListData.ServerEntity> serverEntityList = new List<QsServerListData.ServerEntity>();
		serverEntityList.AddRange(QsServerListData.Ins.serverListEntity);
		
		UpdateItem(serverGrid, serverEntityList, ctrlItems);
		
		serverGrid.Reposition();
	}
	
	/// <summary>
	/// Orders entries by ascending show_order.
	/// </summary>
	int OrderComp(QsServerListData.ServerEntity tx, QsServerListData.ServerEntity ty)
	{
		return tx.show_order.CompareTo(ty.show_order);
	}
	
	void UpdateItem(UIGrid grid, List<QsServerListData.ServerEntity> Servers, List<ServerEntryCtrl> Items)
	{
		//server list
		for(int i=0; i< Servers.Count; i++)
		{
			QsServerListData.ServerEntity entry = Servers[i];
			//find item
			var item = Items.Find(x=>x.serverInfo == entry);
			// An entry is matched to an existing control with ==, and a match is skipped instead
			// of being duplicated.
			if(item != null)
			{
				continue;
			}
			//not found insert it
			GameObject go = NGUITools.AddChild(grid.gameObject, serverItemPrefab);
			// Starts at one cell height, then takes the lowest y of the existing items ordered
			// before the entry, and places the new item one cell below that. With cellHeight 80
			// and earlier items at 0 and -80, the new item lands at -160; with no earlier items it
			// lands at 0.
			float newPosY = grid.cellHeight;
			//update all item pos
			for( int j=0; j < Items.Count; j++)
			{
				ServerEntryCtrl ce = Items[j];
				if(OrderComp(ce.serverInfo, entry) < 0)
				{
					if(ce.transform.localPosition.y < newPosY)
					{
						newPosY = ce.transform.localPosition.y ;
					}
				}
			}
			
			go.transform.localPosition = new Vector3(0, newPosY - grid.cellHeight, 0);
			ServerEntryCtrl ctrl = go.GetComponent<ServerEntryCtrl>();
			ctrl.serverInfo = entry;
			ctrl.page = this;
			Items.Add(ctrl);
		}
		
		for(int i=0; i<Items.Count; i++)
		{
			Items[i].Refresh();
		}
	}
}
