using UnityEngine;
public class addImage : MonoBehaviour
{

    public SpriteRenderer sr;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(true);
    }

   public void spawn_(Sprite s, float x, float y, float duration, int z)
   {
        sr = gameObject.GetComponent<SpriteRenderer>();
        sr.sprite = s;
   }

    // Update is called once per frame
    void Update()
    {
        
    }
}
