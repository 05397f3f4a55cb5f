/*
 * Button for one server list entry: Refresh shows the server name, and a click hides the list
 * page, switches the selected server and stores its host, port and name in global settings.
 */
using UnityEngine;

public class ServerEntryCtrl : MonoBehaviour
{
    public UILabel text;
    [HideInInspector]
    public IxvaZo.QsServerListData.ServerEntity serverInfo;
    [HideInInspector]
    public ServerListPage page;

    void Start()
    {

    }

    void Update()
    {

    }

    public void Refresh()
    {
        if (text != null && serverInfo != null)
        {
            text.text = serverInfo.name;
        }
    }

    public void OnClick()
    {
        page.OnHideServerListPage();
        IxvaZo.QsServerListData.Ins.ChangeServer(serverInfo.id);
        RuntimeGlobalVariables.MainServerIP = serverInfo.host;
        RuntimeGlobalVariables.MainServerPort = serverInfo.port;
        GameMeta.ServerName = serverInfo.name;
    }
}
