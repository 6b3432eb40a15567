/*
 * Base row type for CGameTable; index is the key each parsed row is stored under.
 */
using UnityEngine;

public class CTableDataBase 
{
	public int index;
}
