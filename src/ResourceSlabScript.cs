/*
 * Shows a resource amount as a number, with hover text built by formatting a template with the raw
 * amount.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResourceSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Text count;

	private string hoverText;

	private string textTemplate;

	private Func<long, long> displayConversion;

	protected override string HoverText
	{
		get
		{
			return hoverText;
		}
	}

	public long Amount
	{
		get;
		private set;
	}

	public void Initialize(long amount, string text, Func<long, long> displayConversion = null)
	{
		base.Initialize(null, null, null);
		textTemplate = text;
		this.displayConversion = ((displayConversion != null) ? displayConversion : IdentityConversion);
		SetAmount(amount);
	}

	public void SetAmount(long amount)
	{
		Amount = amount;
		// An empty or null template means no hover text.
		hoverText = (string.IsNullOrEmpty(textTemplate) ? null : string.Format(textTemplate, amount));
		// Only the label is converted. With a conversion x => x / 1000 and an amount of 2500, the
		// label reads 2 while the hover formats 2500.
		count.text = displayConversion(amount).ToString();
	}

	public override void Refresh()
	{
	}

	private long IdentityConversion(long amount)
	{
		return amount;
	}
}
