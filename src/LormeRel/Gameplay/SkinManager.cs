/*
 * Holds the purchasable skins for two characters and handles buying, applying and looking up their
 * materials. Character index 0 uses gulpieSkins and index 1 uses dinoSkins. Buying spends stars
 * through SaveManager, marks the skin unlocked both here and in the save, and applies it to the
 * player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LormeRel.Gameplay
{
    public class SkinManager : MonoBehaviour
    {
        public static SkinManager instance;

        public List<Skin> gulpieSkins = new List<Skin>();
        public List<Skin> dinoSkins = new List<Skin>();

        [System.Serializable]
        public class Skin
        {
            public Material skinMaterial;
            public Sprite storeIcon;
            public string skinName = "";
            public int price = 100;
            public bool locked = true;
            public string catergory = "";
        }

        [System.Serializable]
        public enum SkinType
        {
            NONE,
            GULPIE,
            DINO
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Matches by exact name. A locked skin is bought only when the saved stars cover its
        /// price, with SetCurrentStars given the negated price. Any unlocked skin, whether just
        /// bought or owned before, is then applied as character 0. The analytics event is logged
        /// for every matched name, even when the purchase fails for lack of stars.
        /// </summary>
        public void UnlockGulpieSkin(string skinName)
        {
            for (int i = 0; i < gulpieSkins.Count; i++)
            {
                if (gulpieSkins[i].skinName == skinName)
                {
                    if (gulpieSkins[i].locked)
                    {
                        if (SaveManager.instance.GetCurrentStars() >= gulpieSkins[i].price)
                        {
                            SaveManager.instance.SetCurrentStars(-gulpieSkins[i].price);
                            gulpieSkins[i].locked = false;
                            SaveManager.instance.UnlockGulpieSkin(skinName);
                        }
                    }

                    if (!gulpieSkins[i].locked)
                    {
                        GameplayManager.instance.player.SetSkin(0, skinName, gulpieSkins[i].skinMaterial);
                    }

                    var eventParams = new Dictionary<string, object>
                            {
                                { "Gulpie", skinName }
                            };
                    Amplitude.Instance.logEvent("Skins", eventParams);


                    return;
                }
            }

            Debug.Log("Gulpie skin name typo: " + skinName);
        }

        /// <summary>
        /// Follows the same flow as UnlockGulpieSkin for the dino list and applies the skin as
        /// character 1.
        /// </summary>
        public void UnlockDinoSkin(string skinName)
        {
            for (int i = 0; i < dinoSkins.Count; i++)
            {
                if (dinoSkins[i].skinName == skinName)
                {
                    if (dinoSkins[i].locked)
                    {
                        if (SaveManager.instance.GetCurrentStars() >= dinoSkins[i].price)
                        {
                            SaveManager.instance.SetCurrentStars(-dinoSkins[i].price);
                            dinoSkins[i].locked = false;
                            SaveManager.instance.UnlockDinoSkin(skinName);
                        }
                        
                    }

                    if (!dinoSkins[i].locked)
                    {
                        GameplayManager.instance.player.SetSkin(1, skinName, dinoSkins[i].skinMaterial);
                    }

                    var eventParams = new Dictionary<string, object>
                            {
                                { "Dino", skinName }
                            };
                    Amplitude.Instance.logEvent("Skins", eventParams);

                    return;
                }
            }

            Debug.Log("Dino skin name typo: " + skinName);
        }

        /// <summary>
        /// Falls back to the first skin of the character's list when the name is not found, and to
        /// the first gulpie skin for any other character number. Each list used here needs at least
        /// one entry.
        /// </summary>
        public Material GetSkin(int characterNum, string skinName)
        {
            switch (characterNum)
            {
                case 0:
                    for (int i = 0; i < gulpieSkins.Count; i++)
                    {
                        if (skinName == gulpieSkins[i].skinName)
                        {
                            return gulpieSkins[i].skinMaterial;
                        }
                    }
                    return gulpieSkins[0].skinMaterial;
                case 1:
                    for (int i = 0; i < dinoSkins.Count; i++)
                    {
                        if (skinName == dinoSkins[i].skinName)
                        {
                            return dinoSkins[i].skinMaterial;
                        }
                    }
                    return dinoSkins[0].skinMaterial;
            }

            return gulpieSkins[0].skinMaterial;
        }
    }
}
