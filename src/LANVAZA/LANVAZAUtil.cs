using System;
using GameFramework;
using UnityEngine;
using UnityEngine.UI;

namespace LANVAZA
{
    public static class LANVAZAUtil
    {
        /// <summary>
        /// Empties the pools and the characters of the last match.
        /// </summary>
        public static void ClearGameCache()
        {
            Singleton<CharacterManager>.Instance.Clear();
            Singleton<PoolManager>.Instance.Clear();
        }

        public static T Find<T>(T[] array, Predicate<T> match)
        {
            return Array.Find(array, match);
        }

        public static T[] FindAll<T>(T[] array, Predicate<T> match)
        {
            return Array.FindAll(array, match);
        }

        /// <summary>
        /// Loads the sprite that the aircraft's config row names and shows it on the image when
        /// one is given.
        /// </summary>
        public static Sprite SetAircraftAvatar(Image image, int aircraftId)
        {
            return SetSprite(image, Find(ConfigData.Instance.lanvaza_aircrafts, c => c.id == aircraftId).avatar);
        }

        public static Sprite SetAircraftGirl(Image image, int aircraftId)
        {
            return SetSprite(image, Find(ConfigData.Instance.lanvaza_aircrafts, c => c.id == aircraftId).girl);
        }

        /// <summary>
        /// The icon of each money type is a sprite named after the type (1 gold, 2 diamond).
        /// </summary>
        public static void SetMoneyIcon(Image image, int moneyType)
        {
            SetSprite(image, "Assets/LANVAZA/UI/Hangar/Resources/Hangar/money_" + moneyType + ".png");
        }

        static Sprite SetSprite(Image image, string assetPath)
        {
            Sprite sprite = LoadAssetManager.Instance.LoadAsset<Sprite>(assetPath);
            if (image != null)
            {
                image.sprite = sprite;
            }
            return sprite;
        }
    }
}
