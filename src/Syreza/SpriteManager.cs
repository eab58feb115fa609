using System.Collections.Generic;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
/// <summary>
/// On retina screens, swaps sprites for double-size copies loaded from Resources, caching both
/// textures and sprites.
/// </summary>
public class SpriteManager : Singleton<SpriteManager>
{
	private Dictionary<string, Texture2D> loadedTextures;
	private Dictionary<string, Sprite> loadedSprites;

	private string hdSuffix = "-hd";
	private string hdFolder = "hd";
	private float hdScaleFactor = 2f;

	protected SpriteManager()
	{
	}

	void Awake()
	{
		// Shouldn't be needed as it should (always, right??) be initialized when it was added as a component to the same object, but sometimes this is null for some reason
		if (this.loadedTextures == null) {
			this.loadedTextures = new Dictionary<string, Texture2D> ();	
		}
		if (this.loadedSprites == null) {
			this.loadedSprites = new Dictionary<string, Sprite> ();
		}
	}

	// Use this for initialization
	void Start ()
	{
		// UseCustomTextures always returns false, so this loop never runs.
		if (this.UseCustomTextures ()) {

			Object[] gameObjects = GameObject.FindObjectsOfType (typeof(GameObject));
		
			foreach (Object obj in gameObjects) {
				GameObject go = (GameObject)obj;
			
				this.SetSpritesOnGameObjectComponents (go);
			}
		}
	}

	bool UseCustomTextures ()
	{
		// Not needed anymore! Unity 4.6 supports bitmap fonts

		return false;
	}

	private void SetSpritesOnGameObjectChildren(GameObject go)
	{
		if (!UseCustomTextures ()) {
			return;
		}

		foreach (Transform child in go.transform) {
			GameObject childGO = child.gameObject;
			this.SetSpritesOnGameObjectComponents (childGO);
			this.SetSpritesOnGameObjectChildren (childGO);
		}
	}

	public void SetSpritesOnGameObjectComponents(GameObject go)
	{
		// Image
		Image[] images = go.GetComponents<Image> ();
		foreach (Image image in images) {
			// Images without a sprite are left alone.
			if (image.sprite != null) {
				this.SetSpriteOnImage (image);	
			}
		}

		// Button
		Button[] buttons = go.GetComponents<Button> ();

		foreach (Button button in buttons) {

			// The whole state is replaced. Each slot keeps its sprite when no HD version exists,
			// and null stays null.
			SpriteState newState = new SpriteState ();
			newState.pressedSprite = this.GetCorrectSprite (button.spriteState.pressedSprite);
			newState.highlightedSprite = this.GetCorrectSprite (button.spriteState.highlightedSprite);
			newState.disabledSprite = this.GetCorrectSprite (button.spriteState.disabledSprite);

			button.spriteState = newState;
		}
	}

	public void SetSpriteOnImage(Image image)
	{
		if(!ScreenUtils.IsRetina()) {
			return;
		}

		Sprite originalSprite = image.sprite;
		Sprite hdSprite = this.GetHDSprite (originalSprite);
		
		if (hdSprite != null) {
			image.sprite = hdSprite;
			// Aspect is preserved only when both axes are anchored to a single point, i.e. nothing
			// stretches the image.
			if(image.rectTransform.anchorMin.x == image.rectTransform.anchorMax.x)
			{
				if(image.rectTransform.anchorMin.y == image.rectTransform.anchorMax.y)
				{
					// Not completely true, since you COULD anchor it along the x and used width equal height. However, this is only still until the layout scales it
					image.preserveAspect = true;
				} 
			}
		}
	}

	public Sprite GetCorrectSprite(Sprite sprite)
	{
		// Sprite loading for generic types (like button) needs to be dynamic, which is easiest done by setting values in code after we know wich screen type we're on. This will return the appropriate one for the platform

		if (!ScreenUtils.IsRetina ()) {
			return sprite;
		}
		else if(sprite == null) {
			return null;
		}

		Sprite hdSprite = this.GetHDSprite (sprite);
		if (hdSprite == null) {
			return sprite;
		}
		return hdSprite;
	}

	private Sprite GetHDSprite (Sprite sprite)
	{
		if(this.loadedSprites == null) {
			this.loadedSprites = new Dictionary<string, Sprite>();
		}

		Sprite hdSprite = null;

		// Only work with the non-hd sprite
		if (sprite != null && HDResolutionTexture(sprite.texture) == 0 && sprite.texture.name != string.Empty) {

			// Keyed by texture and sprite name, e.g. "atlas-coin".
			string mapKey = sprite.texture.name + "-" + sprite.name;

			// First look if we've loaded this sprite previously
			if (this.loadedSprites != null && this.loadedSprites.ContainsKey (mapKey)) {
				return this.loadedSprites [mapKey];
			} 


			Texture2D texture = this.GetHDTexture (sprite.texture.name);
			if (texture == null) {
				return null;
			}

			// The HD texture is twice the size, so a 32x32 rect at (10,20) becomes 64x64 at
			// (20,40).
			Rect correctRect = new Rect (sprite.textureRect.position.x * this.hdScaleFactor,
				sprite.textureRect.position.y * this.hdScaleFactor,
				sprite.textureRect.width * this.hdScaleFactor,
				sprite.textureRect.height * this.hdScaleFactor);

			Vector4 border = sprite.border;
			// Pixels per unit doubles with the rect, so the sprite keeps the same world size.
			float texturePixelsPerUnit = 100f;

			if (ScreenUtils.IsRetina ()) {
				texturePixelsPerUnit = 100f * this.hdScaleFactor;
				border *= this.hdScaleFactor;
			}
	
			hdSprite = Sprite.Create (texture, correctRect, sprite.pivot, texturePixelsPerUnit, 0, SpriteMeshType.Tight, border);


			// Avoid loading the same sprite twice
			this.loadedSprites.Add (mapKey, hdSprite);

			// Setting same name as non-hd version, this is the important part!
			hdSprite.name = sprite.name;
			// With the suffix, HDResolutionTexture returns 1 for this texture, so it is never
			// processed again.
			hdSprite.texture.name = sprite.texture.name + this.hdSuffix;
		}

		return hdSprite;
	}

	/// <summary>
	/// Returns -1 for null, 1 for a name ending in the HD suffix, otherwise 0.
	/// </summary>
	private int HDResolutionTexture(Texture2D texture)
	{
		if (texture == null) {
			return -1;
		} 

		return (texture.name.EndsWith(this.hdSuffix) ? 1 : 0);
	}

	private Texture2D GetHDTexture (string name)
	{
		if(this.loadedTextures == null) {
			this.loadedTextures = new Dictionary<string, Texture2D>();
		}

		Texture2D texture = null;
		string dictKey = "" + name + this.hdSuffix;

		if (this.loadedTextures != null && this.loadedTextures.ContainsKey (dictKey)) {
			texture = this.loadedTextures [dictKey];	
		}

		// A failed load is not cached, so a missing file is looked up again on every call.
		if (texture == null) {
			texture = this.LoadHDTexture (name);
			if (texture != null) {
				this.loadedTextures.Add (dictKey, texture);
			}	
		}
		
		return texture;
	}
	
	private Texture2D LoadHDTexture(string name) {
		string fileName = this.hdFolder + "/" + name + this.hdSuffix;
		// The image comes as encoded bytes in a TextAsset. LoadImage resizes the 0x0 texture to
		// the image's dimensions.
		TextAsset originalTextAsset = Resources.Load (fileName, typeof(TextAsset)) as TextAsset;
		if (originalTextAsset == null) {
			return null;
		}
		Texture2D texture = new Texture2D (0, 0, TextureFormat.RGBA32, false);
		texture.LoadImage (originalTextAsset.bytes);

		return texture;
	}
}

}
