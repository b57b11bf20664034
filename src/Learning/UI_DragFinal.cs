/*
 * Shows the result popup for a drag attempt. SetDragFinalUI turns on either the success or the
 * failure panel and enables one of five RTL texts, chosen by outcome and failure type. It then
 * scales the popup in through the UI_Scale on this object. Start fills the text list, so
 * SetMsgText can only hide the other texts after Start has run.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Learning { 
    public class UI_DragFinal: MonoBehaviour
    {
        public GameObject successUI;
        public GameObject failureUI;

        public TMP_Text successText;
        public TMP_Text failureText;

        public Button YesBtn;

        public RTLTMPro.RTLTextMeshPro Text1;
        public RTLTMPro.RTLTextMeshPro Text2;
        public RTLTMPro.RTLTextMeshPro Text3;
        public RTLTMPro.RTLTextMeshPro Text4;
        public RTLTMPro.RTLTextMeshPro Text5;

        /// <summary>
        /// Holds all five texts, so SetMsgText can turn every one off before enabling the chosen
        /// one.
        /// </summary>
        List<RTLTMPro.RTLTextMeshPro> _containedTexts = new List<RTLTMPro.RTLTextMeshPro>();

        void Start()
        {
            _containedTexts.Add(Text1);
            _containedTexts.Add(Text2);
            _containedTexts.Add(Text3);
            _containedTexts.Add(Text4);
            _containedTexts.Add(Text5);
        }


        /// <summary>
        /// On success, msgTextOptional only chooses Text1 when it is empty or Text2 otherwise;
        /// failureType is not read. A state that is neither success nor failure leaves both panels
        /// inactive.
        /// </summary>
        public void SetDragFinalUI(DragState dragState, FailureType failureType, string cityNameOptional = "", string msgTextOptional = "")
        {
            //Show either failure or success UI
            failureUI.gameObject.SetActive(dragState == DragState.failure);
            successUI.gameObject.SetActive(dragState == DragState.success);

            //Show success messages
            if (dragState == DragState.success)
            {
                //Show success text
                if (msgTextOptional == "")
                {
                    SetMsgText(Text1);
                }
                else
                {
                    SetMsgText(Text2);
                }
            }

            //Show failure messages
            if (dragState == DragState.failure)
            {
                //Show failure text
                if (failureType == FailureType.notEnoughItems)
                {
                    SetMsgText(Text3);
                }
                else if (failureType == FailureType.incorrectBuilding)
                {
                    SetMsgText(Text4);
                }   
                else if (failureType == FailureType.incorrectCity)
                {
                    SetMsgText(Text5);
                }  
            }

            GetComponent<UI_Scale>().Execute();
        }

        /// <summary>
        /// Turns off all listed texts, then enables the given one, so one message shows at a time.
        /// </summary>
        private void SetMsgText(RTLTMPro.RTLTextMeshPro textComponent)
        {
            foreach(var item in _containedTexts)
            {
                item.enabled = false;
            }

            textComponent.enabled = true;
        }
    }
}
