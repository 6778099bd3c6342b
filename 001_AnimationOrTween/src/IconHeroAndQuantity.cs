/*
 * Pairs an IconHero for an unowned hero definition with a quantity label. Populate passes the
 * definition to IconHero.InitUnowned, then formats the quantity with or without UI_TimesNum.
 */
using Photon.MmoDemo.Common;
using UnityEngine;

public class IconHeroAndQuantity : MonoBehaviour
{
	[SerializeField]
	private IconHero iconHero;

	[SerializeField]
	private UILabel itemQuantity;

	public void Populate(HeroDefinition heroDef, int quantity, bool useTimesSymbol = false)
	{
		iconHero.InitUnowned(heroDef);
		SetQuantity(quantity, useTimesSymbol);
	}

	private void SetQuantity(int quantity, bool useTimesSymbol)
	{
		if (useTimesSymbol)
		{
			itemQuantity.text = PriroRex.String("UI_TimesNum", PriroRex.Number(quantity));
		}
		else
		{
			itemQuantity.text = PriroRex.Number(quantity);
		}
	}
}
