using UnityEngine;

public class TextureRepeat : MonoBehaviour
{
    public float Speed;
    Vector2 offset;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        //Sliding the texture to make a water feeling 
        offset = new Vector2(0, Time.time * Speed);
        // Accessing material makes a per-renderer material instance, so only this object scrolls.
        GetComponent<Renderer>().material.mainTextureOffset = offset;
    }
}
