/*
 * Drives one entry of a skin list, where each instance is a child of
 * GameManager.Instance.skinsHead and its sibling index serves as the skin number. enableSkins
 * shows the locked panel, the equipped button or the standard button according to isLocked and
 * isEquipped. equip and unEquip swap the player and hook sprites, reset the other entries' buttons
 * and save the choice to PlayerPrefs under "EquippedSkinNumber". Each loop calls GetComponent on
 * every child of skinsHead without a null check, so every child must carry a SkinController.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinController : MonoBehaviour
{
    public bool isLocked, isEquipped, isDefault;
    public Sprite skinSprite, skinSpriteHook, skinSprite1;
    public GameObject standartButton, equippedButton, lockedPanel, areYouSure;
    public string defaultAchievementText;

    public Text achivementText;
    /// <summary>
    /// Kills needed for the achievement. When this is zero, SetProgressText leaves the text without
    /// a progress count.
    /// </summary>
    public int requiredKill;

    void OnEnable()
    {
        // Captured before SetProgressText runs, so later calls append the progress suffix to the
        // original text instead of to an earlier suffix.
        if (defaultAchievementText == string.Empty)
            defaultAchievementText = achivementText.text;
        enableSkins();
        // Closes any open confirmation on other locked entries and shows their locked panel again.
        // This entry's own panels stay as enableSkins set them.
        for (int i = 0; i < GameManager.Instance.skinsHead.transform.childCount; i++)
        {
            if (i != transform.GetSiblingIndex() && GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().isLocked && GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().areYouSure != null)
            {
                GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().areYouSure.SetActive(false);
                GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().lockedPanel.SetActive(true);
            }
        }
    }

    public void openAreYourSure()
    {
        lockedPanel.SetActive(false);
        areYouSure.SetActive(true);
        // The same sweep as in OnEnable, so opening this confirmation closes the ones open on
        // other locked entries.
        for (int i = 0; i < GameManager.Instance.skinsHead.transform.childCount; i++)
        {
            if (i != transform.GetSiblingIndex() && GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().isLocked && GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().areYouSure != null)
            {
                GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().areYouSure.SetActive(false);
                GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().lockedPanel.SetActive(true);
            }
        }
    }

    public void enableSkins()
    {
        // Locked takes precedence over equipped, so a locked entry shows neither button even if
        // isEquipped is set.
        if (isLocked)
        {
            lockedPanel.SetActive(true);
            SetProgressText();
            standartButton.SetActive(false);
            equippedButton.SetActive(false);
        }
        else if (isEquipped)
        {            
            lockedPanel.SetActive(false);
            standartButton.SetActive(false);
            equippedButton.SetActive(true);
        }
        else
        {            
            lockedPanel.SetActive(false);
            standartButton.SetActive(true);
            equippedButton.SetActive(false);
        }
    }

    public void equip()
    {
        if (!isDefault)
        {
            GameManager.Instance.isSkinEquipped = true;
            // skinColors is indexed from sibling 1, so the entry at sibling 3 takes skinColors[2].
            GameManager.Instance.player.GetComponent<Pudge>().teamColor = GameManager.Instance.skinColors[transform.GetSiblingIndex() - 1];
        }
        else
            GameManager.Instance.isSkinEquipped = false;

        for (int i = 0; i < GameManager.Instance.skinsHead.transform.childCount; i++)
        {

            // Locked entries are skipped, so only unlocked siblings lose their equipped state and
            // get their standard button back.
            if (i != transform.GetSiblingIndex() && !GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().isLocked)
            {
                GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().isEquipped = false;
                GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().standartButton.SetActive(true);
                GameManager.Instance.skinsHead.transform.GetChild(i).GetComponent<SkinController>().equippedButton.SetActive(false);

                if (areYouSure != null)
                    areYouSure.SetActive(false);
            }
        }
        // Child 0 of playerSkin takes skinSprite, child 1 takes skinSprite1, and the hook takes
        // skinSpriteHook.
        GameManager.Instance.playerSkin.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = skinSprite;
        GameManager.Instance.playerSkin.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = skinSprite1;
        GameManager.Instance.hookSkin.GetComponent<SpriteRenderer>().sprite = skinSpriteHook;

        // Per-skin offsets for the second sprite. The final else resets it to the origin so the
        // previous skin's offset does not carry over: equipping sibling 3 moves it to y -0.5, and
        // equipping sibling 5 afterwards puts it back at zero.
        if (transform.GetSiblingIndex() == 4)
        {
            GameManager.Instance.playerSkin.transform.GetChild(1).transform.localPosition = new Vector3(-0.05f, 0.2f, 0);
        }
        else if (transform.GetSiblingIndex() == 2 || transform.GetSiblingIndex() == 3)
        {
            GameManager.Instance.playerSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, -0.5f, 0);
        }
        else if (transform.GetSiblingIndex() == 8)
        {
            GameManager.Instance.playerSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, 0.1f, 0);
        }
        else if (transform.GetSiblingIndex() == 10)
        {
            GameManager.Instance.playerSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, 0.65f, 0);
        }
        else if (transform.GetSiblingIndex() == 11 || transform.GetSiblingIndex() == 14)
        {
            GameManager.Instance.playerSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, -0.1f, 0);
        }
        else if (transform.GetSiblingIndex() == 13)
        {
            GameManager.Instance.playerSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, 0.2f, 0);
        }
        else
        {
            GameManager.Instance.playerSkin.transform.GetChild(1).transform.localPosition = new Vector3(0, 0, 0);
        }
        isEquipped = true;
        standartButton.SetActive(false);
        equippedButton.SetActive(true);

        // The saved value is the sibling index, so reordering the children of skinsHead changes
        // which skin a saved number refers to.
        PlayerPrefs.SetInt("EquippedSkinNumber", transform.GetSiblingIndex());

        // Indices 1 to 7 pick classicSkinsButtonImages directly, and 8 and above pick
        // premiumSkinsButtonImages counting from 0, so 10 uses premiumSkinsButtonImages[2]. Index
        // 0 uses the first classic image.
        if (PlayerPrefs.GetInt("EquippedSkinNumber") != 0)
        {            
            if (PlayerPrefs.GetInt("EquippedSkinNumber") < 8)
            {                
                GameManager.Instance.shopButtonImage.GetComponent<Image>().sprite = GameManager.Instance.classicSkinsButtonImages[PlayerPrefs.GetInt("EquippedSkinNumber")];
            }
            else
            {                
                GameManager.Instance.shopButtonImage.GetComponent<Image>().sprite = GameManager.Instance.premiumSkinsButtonImages[PlayerPrefs.GetInt("EquippedSkinNumber") - 8];
            }
        }
        else
        {            
            GameManager.Instance.shopButtonImage.GetComponent<Image>().sprite = GameManager.Instance.classicSkinsButtonImages[0];
        }
    }

    /// <summary>
    /// Does nothing on the default entry. Otherwise it first equips child 0, which resets the
    /// sprites, the offset, the saved number and the buttons of unlocked siblings, and then clears
    /// this entry's own flag and buttons.
    /// </summary>
    public void unEquip()
    {
        if (!isDefault)
        {
            GameManager.Instance.skinsHead.transform.GetChild(0).GetComponent<SkinController>().equip();
            GameManager.Instance.isSkinEquipped = false;
            isEquipped = false;
            equippedButton.SetActive(false);
            standartButton.SetActive(true);
        }
    }

    public void SetProgressText()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so with no saved kills and requiredKill
        // 50 the text becomes the default followed by " (0 / 50)".
        if (requiredKill != 0)
            achivementText.text = defaultAchievementText + " (" + PlayerPrefs.GetInt("Total Kill Count") + " / " + requiredKill + ")";
    }
}
