using UnityEngine;

/// <summary>
/// The shop: a page of gold offers and a page of gem offers.
/// </summary>
public class ShopPanel : YcPanel
{
    public GameObject CoinPage;
    public GameObject GemPage;

    public void ShowCoin()
    {
        ShowPage(CoinPage, GemPage);
    }

    public void ShowGem()
    {
        ShowPage(GemPage, CoinPage);
    }

    private void ShowPage(GameObject page, GameObject other)
    {
        gameObject.SetActiveRecursively(true);
        other.SetActiveRecursively(false);
        page.SetActiveRecursively(true);
    }
}
