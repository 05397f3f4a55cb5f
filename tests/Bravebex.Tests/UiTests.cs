using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UiTests
{
    // A prefab as a scene holds it: under an inactive root, so only its copies wake.
    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Only the OK button is wired, with a UIButton that calls OnOKClicked on the box; Yes and No
    /// stay plain objects.
    /// </summary>
    static GameObject BoxPrefab(Transform root, string name)
    {
        var go = Child(root, name);
        var box = go.AddComponent<MessageBox>();
        box.m_Text = Child(go.transform, "Text").AddComponent<UILabel>();
        box.m_YesText = Child(go.transform, "YesText").AddComponent<UILabel>();
        box.m_NoText = Child(go.transform, "NoText").AddComponent<UILabel>();
        box.m_YesButton = Child(go.transform, "Yes");
        box.m_NoButton = Child(go.transform, "No");
        box.m_OKButton = Child(go.transform, "OK");
        box.m_OKButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(box, "OnOKClicked"));
        return go;
    }

    [Fact]
    public void MainEntrysFirstMessageBoxShowsOKWithItsTextAndRunsTheCallback()
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Object.DontDestroyOnLoad(prefabs);
        var sequence = new List<GameObject>
        {
            Child(prefabs.transform, "Globals"),
            BoxPrefab(prefabs.transform, "MessageBox"),
            BoxPrefab(prefabs.transform, "OtherBox"),
        };
        EngineHost.RegisterScene("UiTestsEntry", () =>
        {
            var entry = new GameObject("MainEntry");
            // The entry is kept inactive while m_Sequence is set, so MainEntry's wake-up code
            // already sees the sequence when the object is turned on.
            entry.SetActive(false);
            entry.AddComponent<MainEntry>().m_Sequence = sequence;
            entry.SetActive(true);
        });
        Application.LoadLevel("UiTestsEntry");
        // One 0.02-second step lets the loaded scene run its entry code.
        EngineHost.Step(0.02f);

        Assert.Null(GameObject.Find("MainEntry"));
        Assert.NotNull(GameObject.Find("Globals"));
        Assert.Null(GameObject.Find("MessageBox"));     // kept hidden until shown

        int called = 0;
        MessageboxManage.Instance.ShowOK("Server is busy", new EventDelegate(() => called++), MessageBox.TitleMode.Notice);
        EngineHost.Step(0.02f);

        var shown = GameObject.Find("MessageBox");
        Assert.NotNull(shown);
        Assert.Equal("Server is busy", shown.GetComponent<MessageBox>().m_Text.text);
        // OtherBox keeps an empty label, so the text went only to the box named MessageBox.
        Assert.Equal("", GameObject.Find("OtherBox").GetComponent<MessageBox>().m_Text.text);
        Assert.Equal(0, called);

        // OnClick sent to the OK object goes through its UIButton to OnOKClicked.
        shown.transform.Find("OK").gameObject.SendMessage("OnClick");
        Assert.Equal(1, called);
        Assert.False(shown.activeSelf);
    }
}
