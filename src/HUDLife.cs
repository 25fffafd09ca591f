/*
 * Shows one life icon for the selected ship, lit while the game has at least LifeID lives and dark
 * otherwise; SetFlashOff lets another script darken a lit icon to make it blink.
 */
using UnityEngine;

public class HUDLife : MonoBehaviour
{
    public int LifeID = 1;
    public UISprite Sprite;

    private string _spriteNameOn = "LifeViperOn";
    private string _spriteNameOff = "LifeViperOff";

    private bool _flashOff = false;

    public void SetFlashOff(bool off)
    {
        _flashOff = off;
    }

	// Use this for initialization
	void Start ()
    {
        // Sprite names are picked once in Start from the ship saved in GameConfig; NONE keeps the
        // Viper names set at declaration.
        switch (GameConfig.SelectedShip)
        {
            case GameConfig.eShipModel.HOUND:
                {
                    _spriteNameOn = "LifeHoundOn";
                    _spriteNameOff = "LifeHoundOff";
                    break;
                }
            case GameConfig.eShipModel.VIPER:
                {
                    _spriteNameOn = "LifeViperOn";
                    _spriteNameOff = "LifeViperOff";
                    break;
                }
            case GameConfig.eShipModel.ONYX:
                {
                    _spriteNameOn = "LifeOnyxOn";
                    _spriteNameOff = "LifeOnyxOff";
                    break;
                }
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        // With 2 lives, icons with LifeID 1 and 2 are lit and LifeID 3 is dark.
        if (Game.instance.GetNumLives() >= LifeID)
        { 
            if (_flashOff)
                Sprite.spriteName = _spriteNameOff;
            else
                Sprite.spriteName = _spriteNameOn;
        }
        else
            Sprite.spriteName = _spriteNameOff;
	}
}
