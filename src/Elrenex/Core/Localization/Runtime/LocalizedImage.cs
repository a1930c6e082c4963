using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Elrenex.Core.Localization.Runtime
{
    /// <summary>
    /// Handles the localization of images in the game, specifically designed for Image elements in Unity's UI system.
    /// This script listens for localization events and updates the image to match the currently selected language.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class LocalizedImage : MonoBehaviour
    {
        /// <summary>
        /// Key to fetch the localized image.
        /// </summary>
        public string LocalizedImageKey;

        private Image _image; // Reference to the Image component that displays the localized image
        private Sprite _originalSprite; // Store the original sprite (if needed for fallback or default behavior)
        private Sprite _localizedSprite;

        /// <summary>
        /// The sprite from the editor is kept, although nothing shown restores it.
        /// </summary>
        private void Awake()
        {
            _image = gameObject.GetComponent<Image>();
            _originalSprite = _image.sprite; // Store original sprite if needed
        }

        private void Start()
        {
            LocalizationManager.Instance.OnLocalizationLoaded += ApplyLocalizationImage;
        }

        private void ApplyLocalizationImage(CultureInfo cultureInfo)
        {
            Texture2D texture = LocalizationManager.Instance.GetLocalizedImage(LocalizedImageKey);
            
            // With no image for this language the previous sprite stays on screen.
            if (texture == null)
            {
                return;     
            }

            // Convert the texture to a sprite
            if (_localizedSprite != null) Destroy(_localizedSprite);
            _localizedSprite = CreateSpriteFromTexture(texture);
            _image.sprite = _localizedSprite;
        }

        // Helper method to create a sprite from a texture
        private Sprite CreateSpriteFromTexture(Texture2D texture)
        {
            // Uses the whole texture with a centered pivot.
            return Sprite.Create(
                texture, 
                new Rect(0f, 0f, texture.width, texture.height), 
                new Vector2(0.5f, 0.5f)
            );
        }
        
        private void OnDestroy()
        {
            // Unsubscribe from localization events when destroyed
            LocalizationManager.Instance.OnLocalizationLoaded -= ApplyLocalizationImage;
            if (_localizedSprite != null)
            {
                Destroy(_localizedSprite);
                _localizedSprite = null;
            }
        }
    }
}
