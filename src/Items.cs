/*
 * Static settings stored in PlayerPrefs: each get reads the stored value, falling back to a
 * default such as 50 coins, XP level 1, last skin -1 or no-ads off, and each set writes it back.
 * Every setter except bestScore's calls PlayerPrefs.Save at once; bestScore's setter writes
 * without saving.
 */
using UnityEngine;

public class Items{

    public static int bestScore{
        get{
            return PlayerPrefs.GetInt("bestScore", 0);
        }
        set{
            PlayerPrefs.SetInt("bestScore", value);
        }
    }

    public static int currentInterXp{
        get{
            return PlayerPrefs.GetInt("currentInterXp", 0);
        }
        set{
            PlayerPrefs.SetInt("currentInterXp", value);
            PlayerPrefs.Save();
        }
    }

    public static int currentXpLevel{
        get{
            return PlayerPrefs.GetInt("currentXpLevel", 1);
        }
        set{
            PlayerPrefs.SetInt("currentXpLevel", value);
            PlayerPrefs.Save();
        }
    }

    public static string unlockedExperienceSkins{
        get{
            // The unlocked-skin lists are kept as plain strings, each with its own default value.
            return PlayerPrefs.GetString("unlockedExperienceSkins", "0_");
        }
        set{
            PlayerPrefs.SetString("unlockedExperienceSkins", value);
            PlayerPrefs.Save();
        }
    }

    public static int lastSelectedSkinID{
        get{
            return PlayerPrefs.GetInt("lastSelectedSkin", -1);
        }
        set{
            PlayerPrefs.SetInt("lastSelectedSkin", value);
            PlayerPrefs.Save();
        }
    }

    public static int lastSelectedSkinTypeIndex{
        get{
            return PlayerPrefs.GetInt("lastSelectedSkinTypeIndex", 0);
        }
        set{
            PlayerPrefs.SetInt("lastSelectedSkinTypeIndex", value);
            PlayerPrefs.Save();
        }
    }

    public static string unlockedPrimativeSkins{
        get{
            return PlayerPrefs.GetString("unlockedPrimativeSkins", "_0_");
        }
        set{
            PlayerPrefs.SetString("unlockedPrimativeSkins", value);
            PlayerPrefs.Save();
        }
    }

    public static int coinCountPlayerHas{
        get{
            return PlayerPrefs.GetInt("coinCountPlayerHas", 50);
        }
        set{
            PlayerPrefs.SetInt("coinCountPlayerHas", value);
            // Setting coins also refreshes the on-screen coin count, so it needs
            // GameManager.instance and its guiManager to exist.
            GameManager.instance.guiManager.coinCountTxt.text = value + "";
            PlayerPrefs.Save();
        }
    }

    public static bool IsNoAds{
        get { 
        
            // Stored as an int: any non-zero value reads as true, and the setter writes 1 or 0.
            int result = (PlayerPrefs.GetInt("isnoads", 0)); 
            if (result == 0) {

                return false;
            }
            else { 
                
                return true; 
            }
        }
        set {

            PlayerPrefs.SetInt("isnoads", value ? 1 : 0);
            PlayerPrefs.Save();

        }
    }
}
