-- Master data (R* tables) of the game. The build turns this file into StreamingAssets/master.db.
-- Columns match the row classes by name; long columns are never NULL.

CREATE TABLE RITEM (
    ItemCd INTEGER NOT NULL,
    ItemNo INTEGER NOT NULL DEFAULT 0,
    ItemNm TEXT NOT NULL DEFAULT '',
    ItemKbn INTEGER NOT NULL DEFAULT 0,
    CharaCd INTEGER NOT NULL DEFAULT 0,
    Ability INTEGER NOT NULL DEFAULT 0,
    AbilityKbn INTEGER NOT NULL DEFAULT 0,
    Price INTEGER NOT NULL DEFAULT 0,
    Description TEXT NOT NULL DEFAULT '',
    IconNo INTEGER NOT NULL DEFAULT 0,
    ShopKbn INTEGER NOT NULL DEFAULT 0,
    SellKbn INTEGER NOT NULL DEFAULT 0,
    PairKbn1 INTEGER NOT NULL DEFAULT 0,
    ResultKbn1 INTEGER NOT NULL DEFAULT 0,
    PairKbn2 INTEGER NOT NULL DEFAULT 0,
    ResultKbn2 INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (ItemCd)
);

CREATE TABLE RMONSTER (
    MonsterCd INTEGER NOT NULL,
    MonsterNo INTEGER NOT NULL DEFAULT 0,
    MonsterNm TEXT NOT NULL DEFAULT '',
    MonsterKbn INTEGER NOT NULL DEFAULT 0,
    FloorNo1 INTEGER NOT NULL DEFAULT 0,
    FloorNo2 INTEGER NOT NULL DEFAULT 0,
    FloorNo3 INTEGER NOT NULL DEFAULT 0,
    FloorNo4 INTEGER NOT NULL DEFAULT 0,
    HP INTEGER NOT NULL DEFAULT 0,
    Scale REAL NOT NULL DEFAULT 1,
    YDelta REAL NOT NULL DEFAULT 0,
    Coin INTEGER NOT NULL DEFAULT 0,
    Exp INTEGER NOT NULL DEFAULT 0,
    ItemCd INTEGER NOT NULL DEFAULT 0,
    Def INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (MonsterCd)
);

CREATE TABLE RQUEST (
    QuestCd INTEGER NOT NULL,
    QuestNo INTEGER NOT NULL DEFAULT 0,
    PrevCd INTEGER NOT NULL DEFAULT 0,
    QuestName TEXT NOT NULL DEFAULT '',
    Description TEXT NOT NULL DEFAULT '',
    Person TEXT NOT NULL DEFAULT '',
    ItemCd INTEGER NOT NULL DEFAULT 0,
    Num INTEGER NOT NULL DEFAULT 0,
    Money INTEGER NOT NULL DEFAULT 0,
    PrizeCd INTEGER NOT NULL DEFAULT 0,
    PrizeCnt INTEGER NOT NULL DEFAULT 0,
    AbilityKbn INTEGER NOT NULL DEFAULT 0,
    Ability INTEGER NOT NULL DEFAULT 0,
    QuestKbn INTEGER NOT NULL DEFAULT 0,
    QuestNum INTEGER NOT NULL DEFAULT 0,
    KasekiKbn INTEGER NOT NULL DEFAULT 0,
    SaleKbn INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (QuestCd)
);

CREATE TABLE RSENARIO (
    SenarioCd INTEGER NOT NULL,
    SeqNo INTEGER NOT NULL,
    SenarioKbn INTEGER NOT NULL DEFAULT 0,
    StoryNo INTEGER NOT NULL DEFAULT 0,
    CharaCd INTEGER NOT NULL DEFAULT 0,
    Naiyo TEXT NOT NULL DEFAULT '',
    BackKbn INTEGER NOT NULL DEFAULT 0,
    ActionKbn INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (SenarioCd, SeqNo)
);

CREATE TABLE RSENARIO_LIST (
    SenarioCd INTEGER NOT NULL,
    SenarioNm TEXT NOT NULL DEFAULT '',
    SenarioNo INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (SenarioCd)
);

CREATE TABLE RSETTING (
    SettingCd INTEGER NOT NULL,
    CompanyUrl TEXT NOT NULL DEFAULT '',
    HelpUrl TEXT NOT NULL DEFAULT '',
    PRIMARY KEY (SettingCd)
);

CREATE TABLE RACCEPT (
    AcceptCd INTEGER NOT NULL,
    AcceptNo TEXT NOT NULL DEFAULT '',
    PRIMARY KEY (AcceptCd)
);

-- ItemKbn 1: materials, each dropped by one monster and numbered as it (ItemNo = MonsterNo);
-- AbilityKbn/Ability feed alchemy. Those of the floor 4-98 monsters follow those monsters below.
INSERT INTO RITEM (ItemCd, ItemNo, ItemNm, ItemKbn, Ability, AbilityKbn, Price, Description, IconNo) VALUES
    (1, 1, 'スライムゼリー', 1, 10, 1, 50, 'ぷるぷるの素材。', 1),
    (2, 2, 'コウモリの羽', 1, 8, 3, 60, 'かるい素材。', 2),
    (3, 3, 'ゴーレムの石', 1, 20, 2, 120, 'かたい素材。', 3),
    (4, 7, 'ドラゴンの鱗', 1, 15, 5, 300, 'きらめく素材。', 4),
    (5, 4, 'ガーゴイルの翼', 1, 12, 3, 150, 'おもたい羽の素材。', 2),
    (6, 5, 'ミノタウロスの角', 1, 25, 2, 200, 'するどい素材。', 3),
    (7, 6, 'ワイバーンの爪', 1, 18, 5, 250, 'とがった素材。', 4),
    (8, 8, 'ゴーストのかけら', 1, 40, 2, 800, 'つめたい素材。', 3);

-- ItemKbn 2: alchemy consumables (1001-1003 raise the success rate) and filters (1200-1201 cut the cost).
INSERT INTO RITEM (ItemCd, ItemNo, ItemNm, ItemKbn, Ability, AbilityKbn, Price, Description, IconNo, ShopKbn) VALUES
    (1001, 211, '錬金の粉', 2, 50, 12, 200, '錬金の成功率が上がる。', 11, 1),
    (1002, 212, '錬金の砂', 2, 100, 12, 500, '錬金の成功率がもっと上がる。', 12, 1),
    (1003, 213, '錬金の星', 2, 200, 12, 1200, '錬金の成功率がとても上がる。', 13, 1),
    (1200, 214, '銅のフィルター', 2, 50, 9, 300, '錬金の費用が下がる。', 14, 1),
    (1201, 215, '銀のフィルター', 2, 100, 9, 800, '錬金の費用がもっと下がる。', 15, 1);

-- ItemKbn 3: the song stone; each copy carries its own ability.
INSERT INTO RITEM (ItemCd, ItemNo, ItemNm, ItemKbn, Price, Description, IconNo) VALUES
    (2000, 220, '歌石', 3, 0, '装備すると力がわく石。', 500);

-- ItemKbn 10: status items, held once each (1500-1505, 1512-1513 in the Or shop, the rest from quests).
INSERT INTO RITEM (ItemCd, ItemNo, ItemNm, ItemKbn, Price, Description, IconNo, ShopKbn) VALUES
    (1500, 230, 'バナナ', 10, 1000, '経験値が20%ふえる。', 30, 1),
    (1501, 231, 'ガラス玉', 10, 1500, 'ドロップ率が上がる。', 31, 1),
    (1502, 232, '盃', 10, 2000, '入手オルが20%ふえる。', 32, 1),
    (1503, 233, '銀の指輪', 10, 2500, '錬金の成功率が上がる。', 33, 1),
    (1504, 234, 'リコーダー', 10, 3000, '露店の販売速度が上がる。', 34, 1),
    (1505, 235, '剣', 10, 3500, '露店の販売価格が上がる。', 35, 1),
    (1506, 236, '王冠', 10, 0, '経験値が20%ふえる。', 36, 0),
    (1507, 237, 'ロウソク', 10, 0, 'ドロップ率が上がる。', 37, 0),
    (1508, 238, '植木鉢', 10, 0, '入手オルが20%ふえる。', 38, 0),
    (1509, 239, '金の指輪', 10, 0, '錬金の成功率が上がる。', 39, 0),
    (1510, 240, 'ハープ', 10, 0, '露店の販売速度が上がる。', 40, 0),
    (1511, 241, 'メダル', 10, 0, '露店の販売価格が上がる。', 41, 0),
    (1512, 242, 'ピンクパールの指輪', 10, 4000, '露店に並べる数が10ふえる。', 42, 1),
    (1513, 243, 'エメラルドの指輪', 10, 5000, '露店に並べる数が10ふえる。', 43, 1),
    (1514, 244, 'アメジストの指輪', 10, 0, '露店に並べる数が10ふえる。', 44, 0),
    (1515, 245, 'ダイヤの指輪', 10, 0, '露店に並べる数が10ふえる。', 45, 0);

-- Apple shop items (Price in apples); 10000 gives Or: {0} is the amount.
INSERT INTO RITEM (ItemCd, ItemNo, ItemNm, ItemKbn, Price, Description, IconNo) VALUES
    (10000, 250, '大金', 10, 5, '{0}オルを入手する。', 50),
    (10001, 251, '経験値の書', 10, 10, '経験値が100%ふえる。', 51),
    (10002, 252, 'ドロップの書', 10, 10, 'ドロップ率が2倍になる。', 52),
    (10003, 253, '袋の書', 10, 20, 'ドロップ数が1ふえる。', 53),
    (10004, 254, 'オルの書', 10, 10, '入手オルが100%ふえる。', 54),
    (10005, 255, '商いの書', 10, 10, '露店の販売価格が100%上がる。', 55),
    (10006, 256, '節約の書', 10, 15, '錬金の費用が25%下がる（3つまで）。', 56),
    (10007, 257, '広告カット', 10, 30, '広告が出なくなる。', 57),
    (10008, 258, '販売スペース5', 10, 50, '露店の販売スペース5を開く。', 58),
    (10009, 259, '販売スペース6', 10, 100, '露店の販売スペース6を開く。', 59),
    (10010, 260, '歌石スロット4', 10, 100, '歌石スロット4を開く。', 60),
    (10011, 261, '歌石スロット5', 10, 150, '歌石スロット5を開く。', 61),
    (10012, 262, '連打の書', 10, 20, 'タップパネルを押し続けると連続でこうげきする。', 62);

-- Apple packs (Price in yen).
INSERT INTO RITEM (ItemCd, ItemNo, ItemNm, ItemKbn, Price, Description, IconNo) VALUES
    (20000, 270, '魔法のリンゴ 100コ', 10, 120, '魔法のリンゴが100コ入っている。', 70),
    (20001, 271, '魔法のリンゴ 525コ', 10, 600, '魔法のリンゴが525コ入っている。', 71),
    (20002, 272, '魔法のリンゴ 1100コ', 10, 1200, '魔法のリンゴが1100コ入っている。', 72),
    (20003, 273, '魔法のリンゴ 3450コ', 10, 3600, '魔法のリンゴが3450コ入っている。', 73),
    (20004, 274, '魔法のリンゴ 6000コ', 10, 6000, '魔法のリンゴが6000コ入っている。', 74);

-- Two monsters on each of floors 1, 2, 3 and 99.
INSERT INTO RMONSTER (MonsterCd, MonsterNo, MonsterNm, MonsterKbn, FloorNo1, FloorNo2, FloorNo3, FloorNo4, HP, Scale, YDelta, Coin, Exp, ItemCd, Def) VALUES
    (1, 1, 'スライム', 1, 1, 0, 0, 0, 30, 1.0, 0, 5, 10, 1, 0),
    (2, 2, 'コウモリ', 1, 1, 2, 0, 0, 45, 1.0, 0, 8, 15, 2, 0),
    (3, 3, 'ゴーレム', 1, 2, 0, 0, 0, 100, 1.2, 0, 20, 30, 3, 50),
    (4, 4, 'ガーゴイル', 1, 2, 3, 0, 0, 150, 1.2, 0, 30, 40, 5, 50),
    (5, 5, 'ミノタウロス', 1, 3, 0, 0, 0, 250, 1.4, 0, 50, 60, 6, 100),
    (6, 6, 'ワイバーン', 1, 3, 0, 0, 0, 300, 1.4, 0, 60, 80, 7, 100),
    (7, 7, 'ドラゴン', 1, 99, 0, 0, 0, 5000, 1.6, 0, 500, 900, 4, 200),
    (8, 8, 'ゴースト', 1, 99, 0, 0, 0, 6000, 1.6, 0, 600, 1000, 8, 200);

-- Floors 4-98: two monsters a floor (MonsterCd 9-198), a colour and a kind each; stats rise with
-- the floor from the floor-3 values towards the floor-99 ones; each drops its own material (ItemCd
-- = MonsterCd), whose kind, ability and icon cycle through the first four materials'.
INSERT INTO RMONSTER (MonsterCd, MonsterNo, MonsterNm, MonsterKbn, FloorNo1, FloorNo2, FloorNo3, FloorNo4, HP, Scale, YDelta, Coin, Exp, ItemCd, Def)
WITH RECURSIVE
    floor(f) AS (SELECT 4 UNION ALL SELECT f + 1 FROM floor WHERE f < 98),
    pair(k) AS (VALUES (0), (1)),
    color(c, nm) AS (VALUES (0, 'あかい'), (1, 'あおい'), (2, 'みどりの'), (3, 'きいろい'), (4, 'くろい'),
        (5, 'しろい'), (6, 'ぎんの'), (7, 'きんの'), (8, 'やみの'), (9, 'ひかりの')),
    kind(n, nm) AS (VALUES (0, 'ゴブリン'), (1, 'オーク'), (2, 'スケルトン'), (3, 'ゾンビ'), (4, 'ハーピー'),
        (5, 'リザード'), (6, 'コボルト'), (7, 'トロル'), (8, 'マミー'), (9, 'ウルフ'), (10, 'スパイダー'),
        (11, 'キメラ'), (12, 'サラマンダー'), (13, 'グリフォン'), (14, 'ケルベロス'), (15, 'ヒドラ'),
        (16, 'リッチ'), (17, 'デーモン'), (18, 'ナーガ'))
SELECT 9 + (f - 4) * 2 + k, 9 + (f - 4) * 2 + k, color.nm || kind.nm, 1, f, 0, 0, 0,
    250 + 50 * (f - 3) + 50 * k, 1.4, 0, 50 + 5 * (f - 3) + 5 * k, 60 + 9 * (f - 3) + 10 * k,
    9 + (f - 4) * 2 + k, 100 + (f - 3)
FROM floor, pair, color, kind
WHERE color.c = ((f - 4) * 2 + k) / 19 AND kind.n = ((f - 4) * 2 + k) % 19
ORDER BY f, k;

INSERT INTO RITEM (ItemCd, ItemNo, ItemNm, ItemKbn, Ability, AbilityKbn, Price, Description, IconNo)
SELECT m.ItemCd, m.MonsterNo, m.MonsterNm || 'のかけら', 1, base.Ability + (m.FloorNo1 - 3), base.AbilityKbn,
    base.Price + 10 * (m.FloorNo1 - 3), m.MonsterNm || 'からとれる素材。', base.IconNo
FROM RMONSTER m JOIN RITEM base ON base.ItemCd = 1 + (m.MonsterCd - 9) % 4
WHERE m.MonsterCd >= 9;

-- Quests: delivery (ItemCd/Num), counters (QuestKbn 1-9 against K_QUEST_n), money (6), item
-- history (7) and doors (10000 + floor). Money < 0 gives apples, > 0 gives Or.
INSERT INTO RQUEST (QuestCd, QuestNo, PrevCd, QuestName, Description, Person, ItemCd, Num, Money, PrizeCd, PrizeCnt, AbilityKbn, Ability, QuestKbn, QuestNum, KasekiKbn, SaleKbn) VALUES
    (1, 1, 0, 'ゼリー集め', '', '町のコック', 1, 3, 500, 0, 0, 0, 0, 0, 0, 0, 0),
    (2, 2, 0, 'はじめての錬金', '錬金を1回おこなう', '錬金術師', 0, 0, -3, 0, 0, 0, 0, 1, 1, 0, 0),
    (3, 3, 1, 'お金持ちへの道', '5,000オルをためる', '商人', 0, 0, 0, 1506, 1, 0, 0, 6, 5000, 0, 0),
    (4, 4, 2, 'ものしり', 'アイテムを5種類手に入れる', '学者', 0, 0, 0, 0, 0, 0, 0, 7, 5, 2, 0),
    (5, 5, 4, 'ろてんデビュー', '露店に商品を1回並べる', '八百屋', 0, 0, 0, 0, 0, 0, 0, 2, 1, 0, 4),
    (6, 6, 3, '時短のすすめ', '時短を1回おこなう', '時計屋', 0, 0, 0, 2000, 1, 1, 30, 4, 1, 0, 0),
    (10001, 101, 0, '1Fのドアをひらけ', '1Fのドアのバリアをやぶる', 'バンじい', 0, 0, 1000, 0, 0, 0, 0, 0, 0, 0, 0),
    (10002, 102, 10001, '2Fのドアをひらけ', '2Fのドアのバリアをやぶる', 'バンじい', 0, 0, 0, 0, 0, 0, 0, 0, 0, 4, 0),
    (10003, 103, 10002, '3Fのドアをひらけ', '3Fのドアのバリアをやぶる', 'バンじい', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 8);

-- Scenarios: 1 the opening (BackKbn 1 asks for the name), 2-4 clearing floors 1-3, 100 clearing
-- floor 99, 101 the ending roll. SenarioKbn 2 text, 3 speech, 4 caption.
INSERT INTO RSENARIO (SenarioCd, SeqNo, SenarioKbn, StoryNo, CharaCd, Naiyo, BackKbn, ActionKbn) VALUES
    (1, 1, 4, 0, 0, 'ここはシュギョーのとう。', 0, 0),
    (1, 2, 3, 0, 1, 'うーん……ここはどこ？', 16, 0),
    (1, 3, 3, 0, 4, '目がさめた？あなた、名前は？', 0, 0),
    (1, 4, 3, 0, 1, 'わたしの名前は……', 1, 0),
    (1, 5, 3, 0, 4, '#NAMEね！ドアのむこうへ行こう！', 0, 10),
    (1, 6, 2, 0, 0, 'こうして#NAMEのシュギョーがはじまった。', 0, 0),
    (2, 1, 3, 1, 3, 'バリアがやぶられた……！', 2, 0),
    (2, 2, 3, 1, 1, 'つぎは2Fだね！', 16, 10),
    (3, 1, 3, 2, 3, 'なかなかやるな……！', 2, 0),
    (3, 2, 3, 2, 4, 'その調子！3Fへ行こう！', 7, 0),
    (4, 1, 3, 3, 3, 'まだ上があるぞ……！', 2, 0),
    (4, 2, 2, 3, 0, '#NAMEは4Fへすすんだ。', 0, 0),
    (100, 1, 3, 99, 3, 'ついに……ひらかれるのか……。', 2, 0),
    (100, 2, 3, 99, 1, 'やったー！さいごのドアをひらいたよ！', 16, 10),
    (101, 1, 4, 100, 0, 'シュギョーのとう', 0, 0),
    (101, 2, 3, 100, 1, '#NAME、ありがとう！', 0, 0),
    (101, 3, 4, 100, 0, 'おわり', 0, 0);

-- Scenarios 5-99 clear floors 4-98.
INSERT INTO RSENARIO (SenarioCd, SeqNo, SenarioKbn, StoryNo, CharaCd, Naiyo, BackKbn, ActionKbn)
WITH RECURSIVE senario(n) AS (SELECT 5 UNION ALL SELECT n + 1 FROM senario WHERE n < 99)
SELECT n, 1, 3, n - 1, 3, 'まだ上があるぞ……！', 2, 0 FROM senario
UNION ALL
SELECT n, 2, 2, n - 1, 0, '#NAMEは' || n || 'Fへすすんだ。', 0, 0 FROM senario;

INSERT INTO RSENARIO_LIST (SenarioCd, SenarioNm, SenarioNo) VALUES
    (1, 'めざめ', 1),
    (2, '1Fのドア', 2),
    (3, '2Fのドア', 3),
    (4, '3Fのドア', 4),
    (100, 'さいごのドア', 100);

INSERT INTO RSENARIO_LIST (SenarioCd, SenarioNm, SenarioNo)
WITH RECURSIVE senario(n) AS (SELECT 5 UNION ALL SELECT n + 1 FROM senario WHERE n < 99)
SELECT n, (n - 1) || 'Fのドア', n FROM senario;

INSERT INTO RSETTING (SettingCd, CompanyUrl, HelpUrl) VALUES
    (1, 'http://localhost/company', 'http://localhost/help');

INSERT INTO RACCEPT (AcceptCd, AcceptNo) VALUES
    (1, '1');
