/*
 * Builds the objects and components that Program and the tests drive, and wires the serialized
 * fields in code. Before the objects exist it sets Application.version and
 * Application.bundleIdentifier, which the version label and the rate and share links later read.
 * Only objects created through Root are kept in roots, and Screen prints the tree from those roots
 * down. Row finds the click component of one row so that a caller can tap it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: the player settings and the scene, built in code as a scene file would hold it,
/// and the screen printed as text.
/// </summary>
public class Scene
{
    public MoreGameApi api;
    public MoreGameDataController controller;
    public StaticPanelGameAPI staticApi;
    public StaticMoreGameController staticController;
    List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Every field is assigned straight after AddComponent. Callers call StandIn.Run only after
    /// Build returns, so the scripts start with their references already set.
    /// </summary>
    public static Scene Build()
    {
        Application.version = "1.0";
        Application.bundleIdentifier = "com.zalberen.vr.soccer.header";
        Scene scene = new Scene();

        GameObject apiObject = scene.Root("MoreGameApi");
        scene.api = apiObject.AddComponent<MoreGameApi>();
        scene.api.MoreGameButton = Child(apiObject, "MoreGameButton", false);
        GameObject hint = Child(scene.api.MoreGameButton, "Hint", false);
        // This is the text the hold test expects the tips label to show again once the button is
        // released early.
        Child(hint, "Tips", true).AddComponent<Text>().text = "Please Hold on till 3 Second";

        // The row prefab, an asset outside the scene.
        GameObject row = new GameObject("GameRow");
        // The prefab is not made through Root, so Screen never prints it, only its copies. Its
        // children are created in order: Icon is child 0 and Name is child 1, which are the
        // indexes the tests read.
        row.AddComponent<MoreGameButtonClick>();
        Child(row, "Icon", true).AddComponent<Image>();
        Child(row, "Name", true).AddComponent<Text>();

        GameObject controllerObject = scene.Root("MoreGameDataController");
        scene.controller = controllerObject.AddComponent<MoreGameDataController>();
        scene.controller.MoreGamePanel = Child(controllerObject, "MoreGamePanel", false);
        // Rows is active but sits under the hidden MoreGamePanel, so it only shows once that panel
        // is activated.
        scene.controller.parent = Child(scene.controller.MoreGamePanel, "Rows", true);
        scene.controller.GamePrefab = row;
        scene.controller.Versioncode = Child(controllerObject, "Versioncode", true).AddComponent<Text>();
        scene.controller.ClickSound = Child(controllerObject, "ClickSound", true).AddComponent<AudioSource>();

        GameObject staticApiObject = scene.Root("StaticPanelGameAPI");
        scene.staticApi = staticApiObject.AddComponent<StaticPanelGameAPI>();
        scene.staticApi.MoreGameStaticanel = Child(staticApiObject, "MoreGameStaticanel", false);

        scene.staticController = scene.Root("StaticMoreGameController").AddComponent<StaticMoreGameController>();
        // The static controller and the static API both hold the same panel object, so activating
        // it through either one shows it for both.
        scene.staticController.staticMoreGamePanel = scene.staticApi.MoreGameStaticanel;
        scene.staticController.parentPanel = Child(scene.staticApi.MoreGameStaticanel, "Rows", true);
        // Both controllers copy the same prefab, so rows in both lists have the same Icon, Name
        // and click layout.
        scene.staticController.staticPrefab = row;
        return scene;
    }

    /// <summary>
    /// The component of row index under parent, which a tap on that row calls.
    /// </summary>
    public static MoreGameButtonClick Row(GameObject parent, int index)
    {
        // The row is chosen by its position among the parent's children. If the child at that
        // index has no MoreGameButtonClick, the result is null, and calling OnClick on it throws.
        return parent.transform.GetChild(index).gameObject.GetComponent<MoreGameButtonClick>();
    }

    /// <summary>
    /// Each object, shown or hidden, with its text, its icon's size and a row's PackageName.
    /// </summary>
    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // The roots are printed in the order Build created them: MoreGameApi,
        // MoreGameDataController, StaticPanelGameAPI, StaticMoreGameController.
        foreach (GameObject root in roots)
            Print(root, "", screen);
        return screen.ToString();
    }

    GameObject Root(string name)
    {
        GameObject root = new GameObject(name);
        roots.Add(root);
        return root;
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject child = new GameObject(name);
        // The active flag is set before the object is parented, and each object keeps its own
        // flag, which Print reads.
        child.SetActive(active);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static void Print(GameObject gameObject, string indent, StringBuilder screen)
    {
        // This reads activeSelf, not activeInHierarchy. For example, Rows under the hidden
        // MoreGamePanel prints with no "(hidden)" mark.
        screen.Append(indent + gameObject.name + (gameObject.activeSelf ? "" : " (hidden)"));
        Text text = gameObject.GetComponent<Text>();
        if (text != null)
            screen.Append(" \"" + text.text + "\"");
        Image image = gameObject.GetComponent<Image>();
        if (image != null)
            screen.Append(image.sprite == null ? " no icon" : " icon " + image.sprite.texture.width + "x" + image.sprite.texture.height);
        MoreGameButtonClick row = gameObject.GetComponent<MoreGameButtonClick>();
        if (row != null)
            screen.Append(" PackageName " + row.PackageName);
        screen.AppendLine();
        // The walk is depth first and adds two spaces of indent per level, so each child is
        // printed under its parent.
        for (int i = 0; i < gameObject.transform.childCount; i++)
            Print(gameObject.transform.GetChild(i).gameObject, indent + "  ", screen);
    }
}
