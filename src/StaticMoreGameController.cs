/*
 * Repeats MoreGameDataController's grid building for a second list read from
 * StaticPanelGameAPI.Instance.AppDetails, storing icons under a MoreKidsGame folder. DownloadData
 * adds one staticPrefab child per entry under parentPanel and starts a DownloadImage coroutine for
 * each. That coroutine fills the child's icon, title and MoreGameButtonClick target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StaticMoreGameController : MonoBehaviour
{

    public GameObject staticMoreGamePanel;

    public GameObject staticPrefab;
    public GameObject parentPanel;
    public string DataPath;
    public static StaticMoreGameController instance;
    IEnumerator cr;
    Sprite imgSprite;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        DataPath = Application.persistentDataPath + "/MoreKidsGame/";
        System.IO.Directory.CreateDirectory(DataPath);
    }


    public void DownloadData()
    {
        if (StaticPanelGameAPI.Instance.AppDetails.Count != 0)
        {
            // Children are added only when their count differs from the list size. An empty list
            // leaves the panel unchanged.
            if (parentPanel.transform.childCount != StaticPanelGameAPI.Instance.AppDetails.Count)
            {
                for (int i = 0; i < StaticPanelGameAPI.Instance.AppDetails.Count; i++)
                {
                    GameObject go = Instantiate(staticPrefab);
                    go.transform.SetParent(parentPanel.transform);
                    go.transform.localScale = Vector3.one;

                    string[] link = { StaticPanelGameAPI.Instance.AppDetails[i].imageLink, StaticPanelGameAPI.Instance.AppDetails[i].No.ToString(), StaticPanelGameAPI.Instance.AppDetails[i].Name, StaticPanelGameAPI.Instance.AppDetails[i].PackageName };
                    StartCoroutine("DownloadImage", link);
                }
            }
        }
    }


    IEnumerator DownloadImage(string[] link)
    {

        WWW www = new WWW(link[0]);
        yield return www;
        Texture2D mTex = www.texture;
        if (mTex != null)
        {
            imgSprite = Sprite.Create(mTex, new Rect(0, 0, 300, 300), new Vector2(150, 150));
            byte[] bytes = mTex.EncodeToPNG();
            // The icon is written as No.png in DataPath, so entry 2 becomes 2.png and replaces any
            // earlier file of that name.
            string path = System.IO.Path.Combine(DataPath, int.Parse(link[1]) + ".png");
            System.IO.File.WriteAllBytes(path, bytes);

        }
        www.Dispose();
        // link[1] is parsed back to the entry's No and used as its child index, so each entry's No
        // must match the order in which children were added.
        parentPanel.transform.GetChild(int.Parse(link[1])).GetChild(0).gameObject.GetComponent<Image>().sprite = imgSprite;
        parentPanel.transform.GetChild(int.Parse(link[1])).GetChild(1).gameObject.GetComponent<Text>().text = link[2];
        parentPanel.transform.GetChild(int.Parse(link[1])).gameObject.GetComponent<MoreGameButtonClick>().PackageName = link[3] + "~" + link[2];
    }
}
