using System;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// A sprite atlas asset (.asset file listing its sprite names). Its sprites are blank.
    /// </summary>
    public class UGUIAtlas : UnityEngine.Object
    {
        public string[] sprites;

        public Sprite this[string spriteName]
        {
            get
            {
                if (sprites == null || Array.IndexOf(sprites, spriteName) < 0)
                {
                    return null;
                }
                return new Sprite { name = spriteName };
            }
        }
    }
}
