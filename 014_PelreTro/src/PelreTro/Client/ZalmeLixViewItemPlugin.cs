/*
 * Registers the dewarping view item plugin and creates a new ZalmeLixViewItemManager for each view
 * item. Its icon and name depend on VideoDewarpDefinition.ShowDewarpInSidePanel: when that returns
 * false, the plugin reports a null icon and an empty name.
 */
using PelreTro.Properties;
using System;
using System.Drawing;
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    public class ZalmeLixViewItemPlugin : ViewItemPlugin
    {
        public override void Init()
        {        
        }


        public override void Close()
        {
        }



        public override Guid Id
        {            
            get
            {
                return VideoDewarpDefinition.VideoDewarpingViewItemPlugin;
            }
        }

        public override Image Icon
        {            
            get
            {
                if(VideoDewarpDefinition.ShowDewarpInSidePanel())
                {
                    return VideoDewarpDefinition.TreeNodeImage;
                }
                else
                {
                    return null;
                }
            }
        }

        public override string Name
        {            
            get
            {
                if (VideoDewarpDefinition.ShowDewarpInSidePanel())
                {
                    return Resources.DewarpingView;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override ViewItemManager GenerateViewItemManager()
        {                 
            // A fresh manager is returned on every call, so view items share no state through this
            // plugin.
            return new ZalmeLixViewItemManager();
            
        }
    }
}
