/*
 * Declares SFSServer as a class with no members.
 */
using UnityEngine;

public class SFSServer {
}
