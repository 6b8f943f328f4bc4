/*
 * Member row for the transfer list: a click asks to confirm ownership transfer, and fire stays
 * hidden.
 */
using UnityEngine;

public class ClanMemberListForChangeOwner : ClanMemberList
{
	protected override void OnClick ()
	{
		ClanManager.Instance.OpenChangeOwnerConfirm (nickname, mb_no);
	}

	public override void Init (JsonClanMember json)
	{
		base.Init (json);
        btnFire.SetActive(false);
    }
}
