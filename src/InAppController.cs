/*
 * Sets coin amounts on the shop item labels when the component starts, stores three prices in a
 * list, and can turn on a popular marker under a chosen child.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InAppController : MonoBehaviour
{
    public Text FirstItemCoins;

    public Text FirstItemCost;

    public Text SecondItemCoins;

    public Text SecondItemCost;

    public Text ThirdItemCoins;

    public Text ThirdItemCost;

    public Text FourthItemCoins;

    public Text FourthItemCost;    

    public Text FifthItemCoins;

    public Text FifthItemCost;


    public bool isPopular;

    List<float> costs;

    public int popularChild = 3;

    void Start()
    {
        // initializeCosts adds to this list, so it must be created before that call.
        costs = new List<float>();

        initializeCosts();
    }

    private void initializeCosts()
    {
        costs.Add(0.99f);
        costs.Add(2.99f);
        costs.Add(5.99f);

        // Adding the number to an empty string turns it into the text "10000".
        FirstItemCoins.text = string.Empty + 10000;

        SecondItemCoins.text = string.Empty + 50000;

        ThirdItemCoins.text = string.Empty + 100000;

        // With popularChild at its default of 3, this turns on the fourth child of this object's
        // fourth child; both children must exist or GetChild throws.
        if (isPopular)
            this.transform.GetChild(popularChild).GetChild(3).gameObject.SetActive(true);

    }

    // Update is called once per frame
    void Update()
    {

    }
}
