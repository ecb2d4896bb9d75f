using UnityEngine;

public class ArcScript : MonoBehaviour
{
    //координаты начала спавна луча
    [SerializeField] private Vector3 startPosition;
    //координаты конца спавна луча
    [SerializeField] private Vector3 finishPosition;
    //насколько высоко подниматься относительно точки середины луча
    [SerializeField] private float height;
    //линии отрисовки лучей
    [SerializeField] private LineRenderer lr;

    private void Start()
    {
        //вектор точки середины
        Vector3 middPos = new Vector3(
            (startPosition.x + finishPosition.x) / 2,
            (startPosition.y + finishPosition.y) / 2 + height,
            (startPosition.z + finishPosition.z) / 2);
        //устанавливаем кол-во точек
        lr.positionCount = 4;
        //текущая точка
        int currentIndex = 0;
        // Steps of 0.3 give ratios 0, 0.3, 0.6 and 0.9, exactly the four points set above; the
        // 1.00001 limit keeps rounding from adding a fifth.
        for (float ratio = 0; ratio <= 1.00001f; ratio += 0.3f)
        {
            //устанавливаем точку отрисовки луча
            lr.SetPosition(currentIndex, (1 - ratio) * (1 - ratio) * (startPosition) + 2 * ratio * (1 - ratio) * middPos + ratio * ratio * (finishPosition));
            //увеличиваем точку
            currentIndex++;
        }
        // Tiles the texture once per 0.3 units of straight distance; a 3-unit gap gives a scale of
        // 10. This changes the shared material for every renderer using it.
        lr.sharedMaterial.mainTextureScale = new Vector2(Vector3.Distance(startPosition, finishPosition) / 0.3f, 1);
    }

    private void Update()
    {
        lr.endWidth = Random.Range(0.1f, 0.9f);
        lr.startWidth = Random.Range(0.1f, 0.9f);
        lr.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * 1, 0f);
        // Colours swap every frame, giving a flicker whose rate depends on frame rate.
        lr.startColor = lr.startColor == Color.red ? Color.white : Color.red;
        lr.endColor = lr.endColor == Color.green ? Color.white : Color.green;
    }
}
