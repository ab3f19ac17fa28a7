/*
 * Shows a page whose text field leads to one of two purchases on the main camera's Purchaser: an
 * entry equal to a fixed string leads to BuyConsumable(5), and Skip leads to BuyConsumable(4).
 * Both hide the page first, and nothing is bought if the camera has no Purchaser.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PasswordPage : MonoBehaviour
{
    public GameObject pageObj;

    public InputField passwordField;
    public Text statusText;

    void Start()
    {
        statusText.text = string.Empty;
    }

    private void Update()
    {

    }

    public void GoWithPassword()      //멤버용 페이지의 일부
    {
        if(passwordField.text.Trim() == string.Empty)       //PasswordField에 문자열이 없을때
    {
            statusText.text = "Please type your password if you are a member.";
            passwordField.text = string.Empty;
            return;
        }

        // The entry is trimmed, so surrounding spaces still match; a mismatch clears the field for
        // another try.
        if (passwordField.text.Trim() != "YOUR_MEMBER_PASSWORD")
        {
            statusText.text = "Password is wrong. Please input again.";
            passwordField.text = string.Empty;
            return;
        }
        Activate(false);
        Purchaser purchaser = Camera.main.gameObject.GetComponent<Purchaser>();     //게임오브젝트 태그.GetComponent<스크립트이름>(); 
        if (purchaser != null)
            purchaser.BuyConsumable(5);

    }

    public void Skip()              //비멤버용 페이지의 일부
    {
        Activate(false);
        Purchaser purchaser = Camera.main.gameObject.GetComponent<Purchaser>();
        if (purchaser != null)
            purchaser.BuyConsumable(4);
    }

    public void Activate(bool isOn)
    {
        pageObj.SetActive(isOn);
    }
}
