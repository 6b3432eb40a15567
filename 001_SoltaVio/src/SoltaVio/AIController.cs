/*
 * Adds no members, so it behaves exactly like MecanimController.
 */
using UnityEngine;

namespace SoltaVio
{
	public class AIController : MecanimController
	{
	}
}
