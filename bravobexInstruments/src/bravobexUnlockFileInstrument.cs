/*
 * Unlocks the project by setting the IsFileLocked parameter to false once the user enters the
 * password stored on the model's first IRegistratorManager, then refreshes the tree view. A wrong
 * password only shows the localized PasswordIsWrong message.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;
using bravobex.Controls;

namespace bravobex.Instruments
{
  public class bravobexUnlockFileInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuUnlockFile");
    }

    protected override IObject castToParent(IObject obj)
    {
      return obj;
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      IRegistratorManager manager = _model.getFirstObject<IRegistratorManager>() as IRegistratorManager;

      // Without a registrator manager there is no password to compare, so the dialog is not shown.
      if (manager == null) return;

      BRAVOBEXUnlockDialog dialog = new BRAVOBEXUnlockDialog();

      if (dialog.ShowDialog() == true)
      {
        string password = dialog.Password;

        // The comparison is an exact, case-sensitive string match against ProjectFilePassword.
        if (manager.ProjectFilePassword == password)
        {
          // The parameter is set before the refresh, so the tree update runs with the file already
          // unlocked.
          ParameterBus.setParameter("IsFileLocked", false);
          MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
        }
        else
        {
          System.Windows.MessageBox.Show(LocalizerBus.getL("PasswordIsWrong"));
        }
      }
    }
  }
}
