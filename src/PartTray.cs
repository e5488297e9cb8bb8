/*
 * Runs the builder's part tray: a list of seven-slot pages filled by AddPart, one of which is
 * shown on the buttons at a time. ApplyPage writes each slot's part name and icon to a button,
 * then refreshes quantities and highlights from the current builder's parts-left counts.
 * SelectNextPart and SelectPrevPart move through the slots and turn pages at the ends. Reset
 * returns to the first page on start and whenever the object is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class PartNameMaterial
{
	public Part.Name partName;
	public Material material;
}

[System.Serializable]
public class PartTrayPage
{
	public const int numPartsPerPage = 7;

	public Part.Name[] partNames;

	public PartTrayPage()
	{
		partNames = new Part.Name[numPartsPerPage];
	}
}

public class PartTray : MonoBehaviour
{
	public GUIManager guiManager;
	public PartNameMaterial[] partNameMaterials;
	public List<PartTrayPage> partTrayPages;
	public Button[] buttons;
	public Button buttonPageLeft;
	public Button buttonPageRight;
	public PartTooltip partTooltip;

	int currentPage;
	int numParts;
	/// <summary>
	/// -1 means no slot is selected, and RefreshHighlights then passes Part.Name.Max instead of a
	/// slot's name.
	/// </summary>
	int selectedPartIndex = -1;
    


	void Start()
	{
		Reset();
	}

	void OnEnable()
	{
		Reset();
	}

	void Reset()
	{
		partTooltip.Toggle(false);

		currentPage = 0;
		selectedPartIndex = -1;
		// Needs at least one page, and Clear always leaves one empty page.
		ApplyPage(partTrayPages[currentPage]);
		RefreshHighlights(Part.Name.Max);
		RefreshLeftRightButtons();
	}

	public void Clear()
	{
		numParts = 0;
		partTrayPages.Clear();

		partTrayPages.Add(new PartTrayPage());
	}

	public void AddPart(Part.Name addPartName)
	{
		// numParts counts every add, duplicates included, and only decides whether the page arrows
		// show.
		numParts++;

		bool addedAPart = false;

		// Fills the first None slot on any page, or starts a new page with the part in slot 0. For
		// example, an eighth part after a full first page opens page two.
		foreach (PartTrayPage p in partTrayPages)
		{
			int i = 0;
			foreach (Part.Name partName in p.partNames)
			{
				if (partName == Part.Name.None)
				{
					p.partNames[i] = addPartName;
					addedAPart = true;
					break;
				}
				i++;
			}

			if (addedAPart) break;
		}

		if (!addedAPart)
		{
			PartTrayPage p = new PartTrayPage();
			p.partNames[0] = addPartName;
			partTrayPages.Add(p);
		}
	}

	public Part.Name SelectNextPart()
	{
		// Stepping past the last slot wraps to slot 0 of the next page, and stepping onto an empty
		// slot keeps the old index.
		selectedPartIndex++;

		if (selectedPartIndex >= partTrayPages[currentPage].partNames.Length)
		{
			NextPage();
			selectedPartIndex = 0;
		}
		else
		{
			Part.Name pn = partTrayPages[currentPage].partNames[selectedPartIndex];
			if (pn == Part.Name.None)
			{
				selectedPartIndex--;
			}
		}

		// Covers an empty slot 0: -1 goes to 0 and back to -1 above, so it is clamped here.
		if (selectedPartIndex < 0) selectedPartIndex = 0;

		Part.Name nextPartName = partTrayPages[currentPage].partNames[selectedPartIndex];
		RefreshHighlights(nextPartName);
		
		return nextPartName;
	}

	public Part.Name SelectPrevPart()
	{
		int lastIndex = selectedPartIndex;

		selectedPartIndex--;

		if (selectedPartIndex < 0)
		{
			PrevPage();
			// The previous page's last slot is kept only if it is filled; otherwise the old index
			// is reused on the new page.
			selectedPartIndex = partTrayPages[currentPage].partNames.Length-1;
			if (partTrayPages[currentPage].partNames[selectedPartIndex] == Part.Name.None)
			{
				selectedPartIndex = lastIndex;
			}
			Debug.LogWarning("selectedPartIndex: " + selectedPartIndex);
		}
		else
		{
			if (partTrayPages[currentPage].partNames[selectedPartIndex] == Part.Name.None)
			{
				selectedPartIndex = lastIndex;
			}
		}

		// when loading more than one 7 parts (causes error being out of bounds)
		if (selectedPartIndex < 0) selectedPartIndex = 0;

		Part.Name prevPartName = partTrayPages[currentPage].partNames[selectedPartIndex];
		RefreshHighlights(prevPartName);

		return prevPartName;
	}

	public void RefreshHighlights()
	{
		if (selectedPartIndex >= 0 && selectedPartIndex < partTrayPages[currentPage].partNames.Length)
		{
			Part.Name partName = partTrayPages[currentPage].partNames[selectedPartIndex];
			RefreshHighlights(partName);
		}
		else
		{
			RefreshHighlights(Part.Name.Max);
		}
	}

	public void RefreshHighlights(Part.Name partName)
	{
		if (guiManager != null && Global.builders != null)
		{
			foreach (Button b in buttons)
			{
				Part.Name bPartName = b.GetComponent<ButtonSelectPart>().partName;

				// Buttons with no parts left are disabled whether or not they are selected.
				if (Global.builders[guiManager.index].GetPartsLeft(bPartName) > 0)
				{
					b.ToggleDisabled(false);
				}
				else
				{
					b.ToggleDisabled(true);
				}

				if (partName != Part.Name.None && bPartName == partName)
				{
                    b.ToggleHighlight(true);
				}
				else
				{
                    b.ToggleHighlight(false);
				}
			}
		}
	}

	public void NextPage()
	{
		currentPage++;

		// Pages wrap around in both directions.
		if (currentPage >= partTrayPages.Count)
		{
			currentPage = 0;
		}

		// With a joystick the first slot is preselected, and with other input nothing is.
		if (Global.isUsingJoystick)
		{
			selectedPartIndex = 0;
		}
		else
		{
			selectedPartIndex = -1;
		}

		ApplyPage(partTrayPages[currentPage]);
	}

	public void PrevPage()
	{
		currentPage--;
		
		if (currentPage < 0)
		{
			currentPage = partTrayPages.Count-1;
		}

		if (Global.isUsingJoystick)
		{
			// Joystick entry from the right lands on the last slot, index 6 with seven slots per
			// page.
			selectedPartIndex = PartTrayPage.numPartsPerPage-1;
		}
		else
		{
			selectedPartIndex = -1;
		}

		ApplyPage(partTrayPages[currentPage]);
	}

	public void ApplyCurrentPage()
	{
		ApplyPage(partTrayPages[currentPage]);
	}

	public void UpdateQuantities()
	{
		if (Global.builders != null)
		{
			if (guiManager != null && Global.builders[guiManager.index] != null)
			{
				int i = 0;
				foreach (Part.Name partName in partTrayPages[currentPage].partNames)
				{
					// Slots past the button count, or without a button, are skipped.
					if (i < buttons.Length && buttons[i] != null)
					{
						ButtonSelectPart bsp = buttons[i].GetComponent<ButtonSelectPart>();
						bsp.UpdateQuantity(Global.builders[guiManager.index].GetPartsLeft(partName), Global.builders[guiManager.index].GetPartsLimit(partName));
					}
					i++;
				}

				RefreshHighlights();
			}
		}
	}

	void ApplyPage(PartTrayPage partTrayPage)
	{
		int i = 0;
		foreach (Part.Name partName in partTrayPage.partNames)
		{
			// Buttons match slots by position, and a name with no icon material hides that
			// button's icon.
			if (i < buttons.Length)
			{
				ButtonSelectPart bsp = buttons[i].GetComponent<ButtonSelectPart>();
				bsp.SetPartName(partName);

				Material mat = GetPartNameMaterial(partName);
				
				if (buttons[i].iconRenderer != null)
				{
					if (mat != null)
					{
						buttons[i].iconRenderer.material = mat;
						buttons[i].iconRenderer.enabled = true;
					}
					else
					{
						buttons[i].iconRenderer.enabled = false;
					}
				}
			}
			i++;
		}

		UpdateQuantities();

		RefreshHighlights();
	}

	void RefreshLeftRightButtons()
	{
		// Page arrows show only when more than seven parts have been added since the last Clear.
		if (numParts <= PartTrayPage.numPartsPerPage)
		{
			buttonPageLeft.gameObject.SetActiveRecursively(false);
			buttonPageRight.gameObject.SetActiveRecursively(false);
		}
		else
		{
			buttonPageLeft.gameObject.SetActiveRecursively(true);
			buttonPageRight.gameObject.SetActiveRecursively(true);
		}
	}

	Material GetPartNameMaterial(Part.Name partName)
	{
		// Returns the first matching entry's material, or null when the name has no entry.
		foreach (PartNameMaterial p in partNameMaterials)
		{
			if (p.partName == partName)
			{
				return p.material;
			}
		}

		return null;
	}
}
