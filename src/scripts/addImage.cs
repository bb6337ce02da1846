using UnityEngine;
public class addImage : MonoBehaviour
{

    public SpriteRenderer sr;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(true);
    }

   /// <summary>
   /// Looks up this object's SpriteRenderer on each call and swaps in the given sprite.
   /// </summary>
   public void spawn_(Sprite sprite, float x, float y, float duration, int z)
   {
        sr = gameObject.GetComponent<SpriteRenderer>();
        sr.sprite = sprite;
   }

    // Update is called once per frame
    void Update()
    {
        
    }
}
