using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the more-apps list: a tile per app image in rows of 'columns', each opening its link
/// when tapped.
/// </summary>
public class ImagePlacer : MonoBehaviour
{
    public List<Texture2D> imageList = new List<Texture2D>();
    public List<string> imageNames = new List<string>();
    public List<string> imageUrls = new List<string>();
    public int howManyFunForAllApps;

    // Tile layout in this object's local units.
    public int columns = 3;
    public float tileSize = 2f;
    public float spacing = 2.5f;

    private List<GameObject> m_Tiles = new List<GameObject>();

    public void CleanDrawPlace()
    {
        RemoveTiles();
        imageList.Clear();
        imageNames.Clear();
        imageUrls.Clear();
    }

    public void Redraw()
    {
        RemoveTiles();
        for (int i = 0; i < imageList.Count; i++)
        {
            Texture2D tex = imageList[i];
            GameObject tile = new GameObject(imageNames[i]);
            tile.transform.parent = transform;
            tile.transform.localPosition = new Vector3((i % columns) * spacing, -(i / columns) * spacing, 0);
            // A sprite is 1/100 of its pixels in units; scale it so its longer side is tileSize.
            float scale = tileSize * 100f / Mathf.Max(tex.width, tex.height);
            tile.transform.localScale = new Vector3(scale, scale, 1);

            tile.AddComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            tile.AddComponent<BoxCollider2D>().size = new Vector2(tex.width / 100f, tex.height / 100f);
            tile.AddComponent<AppTile>().link = imageUrls[i];
            m_Tiles.Add(tile);
        }
        print("More apps: " + imageList.Count + " apps, " + howManyFunForAllApps + " fun things to do in all of them");
    }

    private void RemoveTiles()
    {
        foreach (GameObject tile in m_Tiles)
        {
            Destroy(tile);
        }
        m_Tiles.Clear();
    }
}

/// <summary>
/// A drawn more-apps tile: a tap on it opens its app's link.
/// </summary>
public class AppTile : MonoBehaviour, IClickable
{
    public string link;

    public void Press(TouchInfo ti)
    {
    }

    public void Release(TouchInfo ti)
    {
        Application.OpenURL(link);
    }

    public void ReleaseOutside(TouchInfo ti)
    {
    }
}
