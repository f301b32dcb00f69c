/*
 * Holds an inspector-set stock list that the shop's items tab displays.
 */
using System.Collections.Generic;
using UnityEngine;

public class VendingMachine : MonoBehaviour
{
    [SerializeField]
    private List<StoreItem> stock;

    public List<StoreItem> Stock => stock;



}
