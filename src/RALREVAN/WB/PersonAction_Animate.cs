/*
 * Plays a series of animation sets for a person: all sets but the last are joined into one chain
 * played with a completion callback, then the last set is played. The action completes when the
 * leading chain ends, or at once if there is none; a null last set hides the person instead.
 */
using System.Collections.Generic;

namespace RALREVAN.WB {

public class PersonAction_Animate : PersonAction {
	
	private bool m_bStarted;
	private bool m_bComplete;

	private List<string> m_lst_strAnimations;
	private List<string> m_lst_strLastAnimations;

	public PersonAction_Animate(Person pPerson,string strAnimation) : this(pPerson,new List<string[]>(){new string[]{strAnimation}}) {}
	public PersonAction_Animate(Person pPerson,string[] ary_strAnimations) : this(pPerson,new List<string[]>(){ary_strAnimations}) {}
	public PersonAction_Animate(Person pPerson,List<string[]> lst_ary_strAnimations) : base(pPerson) {
		
		int iIndex = 0;

		// With more than one set, all but the last are joined, skipping empty arrays; for example
		// [a,b], [], [c] gives a chain of a and b with [c] last.
		if(lst_ary_strAnimations.Count > 1) {

			m_lst_strAnimations = new List<string>();
			iIndex = 0;

			for(;iIndex < lst_ary_strAnimations.Count - 1;iIndex++) {

                if(lst_ary_strAnimations[iIndex].Length > 0) {

				    m_lst_strAnimations.AddRange(lst_ary_strAnimations[iIndex]);
                }
			}

            // Only empty arrays before the last mean no leading chain, handled in OnStart like a
            // single set.
            if(m_lst_strAnimations.Count == 0) {
                m_lst_strAnimations = null;
            }
		}

		// iIndex ends at Count - 1 after the loop, and stays 0 for a single set, so this is always
		// the last set.
		string[] ary_strLastAnimations = lst_ary_strAnimations[iIndex];

		if(ary_strLastAnimations != null) {

			m_lst_strLastAnimations = new List<string>();
			m_lst_strLastAnimations.AddRange(ary_strLastAnimations);
		} 
	}
	
	public override void Handle(float fDeltaTime,out bool bComplete,out float fLeftOverTime) {

		if(m_bStarted == false) {

			OnStart();
			m_bStarted = true;
		}

		bComplete = m_bComplete;
		fLeftOverTime = 0;
	}

	public override int GetActionTypeID() {
		return((int)PersonActionType.Animate);
	}

	private void OnStart() {
		
		// Without a leading chain the action completes on its first Handle.
		if(m_lst_strAnimations == null) {

			m_bComplete = true;

            if(m_lst_strLastAnimations == null) {
                Person.Hide();
                
            } else {

                Person.Show();

                Person.View.PlayAnimationChain(m_lst_strLastAnimations,true,true,null);
            }

			return;
		}
		
        Person.Show();
		Person.View.PlayAnimationChain(m_lst_strAnimations,true,false,OnAnimationComplete);
	}

	private void OnAnimationComplete() {
		
		// Marked complete here, so Handle reports completion on the call after the chain ends.
		m_bComplete = true;

		if(m_lst_strLastAnimations == null) {
			Person.Hide();
			return;
		}

		Person.View.PlayAnimationChain(m_lst_strLastAnimations,true,true,null);
	}
}

}
