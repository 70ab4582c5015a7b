/*
 * ReFill's Show accepts an int and does nothing with it.
 */
using UnityEngine;

public class ReFill : MonoBehaviour{

    public void Show(int block)
    {
        
    }

}
