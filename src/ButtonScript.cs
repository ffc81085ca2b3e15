/*
 * Treats a Width by Height rectangle centred on the object's world position as a clickable button.
 * A click counts only when the left mouse button is both pressed and released inside that
 * rectangle. The release then loads the scene named in NextScene or quits the application. The
 * same rectangle is drawn as gizmos in the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class ButtonScript : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    public string NextScene;
    public float Width = 1f;
    public float Height = 1f;
    /// <summary>
    /// Records whether the press began inside the rectangle, so dragging into the button and
    /// releasing there does not trigger it.
    /// </summary>
    bool mouseHasBeenDown = false;
    bool MouseInButton()
    {
        Vector3 pos = this.transform.position;
        Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float HW = Width * 0.5f;
        float HH = Height * 0.5f;
        float minX = pos.x - HW;
        float maxX = pos.x + HW;
        float minY = pos.y - HH;
        float maxY = pos.y + HH;
        // The comparisons are strict, so a point exactly on an edge is outside; with position
        // (0,0) and Width 2, x must lie in (-1,1).
        return minX < mp.x && mp.x < maxX && minY < mp.y && mp.y < maxY;

    }
    // Update is called once per frame
    void Update()
    {

        if (Input.GetMouseButtonDown(0)){
            mouseHasBeenDown = this.MouseInButton();
            // The click sound plays on every press, including presses outside the rectangle.
            AkSoundEngine.PostEvent("Button_Click", this.gameObject);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (mouseHasBeenDown && this.MouseInButton())
            {
                // An empty NextScene makes the button do nothing on release.
                if(NextScene != "")
                {
                    if(NextScene == "QUITTHEGAME")
                    {
                        Application.Quit();
                    }
                    else
                    {
                        SceneManager.LoadScene(NextScene);
                    }
                }
            }

        }

    }

    void OnDrawGizmos()
    {
        Vector2 pos = this.transform.position;
        float HW = Width * 0.5f;
        float HH = Height * 0.5f;
        float minX = pos.x - HW;
        float maxX = pos.x + HW;
        float minY = pos.y - HH;
        float maxY = pos.y + HH;

        Gizmos.DrawLine(new Vector3(minX, minY), new Vector3(maxX, minY));
        Gizmos.DrawLine(new Vector3(minX, maxY), new Vector3(maxX, maxY));

        Gizmos.DrawLine(new Vector3(minX, minY), new Vector3(minX, maxY));
        Gizmos.DrawLine(new Vector3(maxX, minY), new Vector3(maxX, maxY));


    }
}
