/*
 * A clickable UI image for one advertised game. It opens the game's link on click and, once
 * PlayerAnimation runs, shows its icon with a fade-in and an endless pulsing scale. Its name label
 * is enabled and disabled along with it.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MoreGameItem : Image, IPointerClickHandler{
    public MoreGameInfor Infor;
    private Text _textName;

    protected override void Awake()
    {
        _textName = transform.GetChild(0).GetComponent<Text>();
        base.Awake();
    }

    protected override void OnEnable()
{
        _textName.enabled = true;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        _textName.enabled = false;
        // Stops the pulse tween so a hidden slot does not keep animating.
        transform.DOKill(false);
        base.OnDisable();
    }

    protected override void Start()
    {
        base.Start();
        color = new UnityEngine.Color(0, 0, 0, 0);
    }
    public void Init(MoreGameInfor infor)
	{
		Infor = infor;
		_textName.text = infor.GameName;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        UnityEngine.Application.OpenURL(Infor.GameLink);
    }

    public void PlayerAnimation()
    {
        transform.DOKill(false);
        var texture = MoreGame.Instance.Textures[Infor.Index];
        // Init must have run so Infor.Index selects this game's texture from MoreGame.Textures;
        // the sprite pivot is the bottom-left corner.
        sprite = UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), UnityEngine.Vector2.zero);
        color = new UnityEngine.Color(0, 0, 0, 0);
        transform.localScale = UnityEngine.Vector3.one;

        this.DOColor(UnityEngine.Color.white, 0.3f).SetUpdate(true);
        transform.DOScale(new UnityEngine.Vector3(1.2f, 1.2f, 2f), 1f).SetLoops(-1, LoopType.Yoyo);
    }
}
