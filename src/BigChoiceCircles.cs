/*
 * Builds one BigChoiceCircle per choice, each under the slot transform at the same index, and
 * shows the group through its Animator. A click on a circle outlines only that circle, stores its
 * index, plays a per-index select trigger and starts that circle's own selection sequence.
 */
using System.Collections.Generic;
using DialogueEngine;
using UnityEngine;

public class BigChoiceCircles : MonoBehaviour
{
    public GameObject choicePrefab;
    /// <summary>
    /// One slot per choice index; more choices than slots makes CreateChoices index past the array.
    /// </summary>
    public Transform[] choicesParents;

    public List<BigChoiceCircle> createdCircles;

    private List<BigChoiceChoice> choices;

    private Animator _animator;

    public Animator animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    /// <summary>
    /// Index of the clicked circle; -1 until a click happens.
    /// </summary>
    int selected = -1;
    public void Init( List<BigChoiceChoice> choices)
    {
        gameObject.SetActive(true);
        this.choices = choices;
        
        DestroyCurrentChoices();
        
        CreateChoices();
        
        animator.SetTrigger("show");
    }
    
    /// <summary>
    /// Removes the children of every slot and empties the list, so an Init call starts from no
    /// circles.
    /// </summary>
    public void DestroyCurrentChoices()
    {
        foreach (var c in choicesParents)
        {
            c.DestroyAllChildren();
        }
        createdCircles.Clear();
    }

    void CreateChoices()
    {
        for (int i = 0; i < choices.Count; i++)
        {
            var rc = Instantiate(choicePrefab,choicesParents[i]);
            var circle = rc.GetComponent<BigChoiceCircle>();
            createdCircles.Add(circle);

            // The for-loop variable is shared across iterations, so the click closure needs this
            // per-iteration copy.
            var id = i;
            circle.Init(i, choices[i], this, () =>
            {
                Debug.LogError("choice "+id);
                SelectElement(id);
                selected = id;
                // The trigger name carries the index, so choice 2 fires "select.2".
                animator.SetTrigger($"select.{id}");
                
                circle.Selected();
            });
        }
    }

    /// <summary>
    /// Turns on the outline of the circle at index id and off on all the others.
    /// </summary>
    void SelectElement(int id)
    {
        for (int i = 0; i < createdCircles.Count; i++)
        {
            createdCircles[i].EnableOutline(i == id);
        }
    }
}
