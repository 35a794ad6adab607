/*
 * Walks every descendant of this object's transform and logs, as errors, either the UI elements
 * missing an asset or every Canvas with its sorting details. Each public method seeds a recursive
 * depth-first search with an empty list, and each child is tested before its own children, giving
 * parent-before-child order. The three fields are scratch slots reused for every tested child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
public class CheckForNull : MonoBehaviour
{
	#region Fields
	Image m_Image;
	Text m_Text;
	Canvas m_Canvas;
	#endregion
	#region Methods
	public void GetAllMissingReferences()
	{
		//Find all children elements of root element
		Transform rootTransform = transform;
		List<Transform> rootChildren = FindAllChildren(rootTransform, new List<Transform>());
		for (int i = 0; i < rootChildren.Count; i++)
		{
			//Print all children elements which have missing references
			Debug.LogError(">> " + rootChildren [i].name);
		}

	}
	public void GetAllCanvases()
	{
		//Find all canvases below root element
		Transform rootTransform = transform;
		List<Canvas> rootChildren = FindAllCanvases(rootTransform, new List<Canvas>());
		for (int i = 0; i < rootChildren.Count; i++)
		{
			// Each line reads name/sortingOrder/renderMode/renderOrder, one per Canvas found below
			// this object.
			Debug.LogError(">> " + rootChildren [i].gameObject.name
				+ "/" + rootChildren [i].sortingOrder
				+ "/" + rootChildren [i].renderMode
				+ "/" + rootChildren [i].renderOrder
			);
		}

	}
	List<Transform> FindAllChildren(Transform parent, List<Transform> list = null)
	{
		foreach (Transform child in parent)
		{
			m_Image = child.GetComponent<Image>();
			// An Image without a sprite is listed and its Text is not checked; an Image that has a
			// sprite, or no Image at all, falls through to the Text font check.
			if (m_Image != null && m_Image.sprite == null)
			{
				if (list == null)
					list = new List<Transform>();

				list.Add(child);
			}
			else
			{
				m_Text = child.GetComponent<Text>();
				if (m_Text != null)
				{
					if (m_Text.font == null)
					{
						if (list == null)
							list = new List<Transform>();
						
						list.Add(child);
					}
				}
			}

			list = FindAllChildren(child, list);
		}

		return list;
	}
	List<Canvas> FindAllCanvases(Transform parent, List<Canvas> list = null)
	{
		foreach (Transform child in parent)
		{
			m_Canvas = child.GetComponent<Canvas>();
			if (m_Canvas != null)
			{
				if (list == null)
					list = new List<Canvas>();					
				
				list.Add(m_Canvas);				
			}			

			list = FindAllCanvases(child, list);
		}
		
		return list;
	}
	#endregion
}
}
