/*
 * Dialog page type for the builder state machine, with no members.
 */
using UnityEngine;

public class Dialog_Page : FSMPage<KatanaBuilderFSM>
{

}
