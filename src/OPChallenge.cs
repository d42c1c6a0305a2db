using UnityEngine;
using System;

/// <summary>
/// Clase modelo que contiene la información general que se requerirá para completar
/// un reto en el minjuego Operaciones
/// </summary>
[Serializable]
public class OPChallenge {
	//Número de ecuaciones que tiene el reto
	public int numEquations;
	//El número total de signos que son requeridos
	public int numOperations;
	//Boolean que dice si los sumandos son de un dígito o de dos dígitos
	public bool singleDigit;
	//Indica si el reto debe contener multiplicaciones o no las tiene en cuenta
	public bool withMultiply;
	//El número de segundos extras que se le dan al usuario al resolver el reto exitosamente
	public int extraTime;
}
